#!/usr/bin/env bash
# Stand-in for the desktop's browser and document viewer ($BROWSER, used by xdg-open for URLs,
# .pdf and .chm files): records what it was asked to open, one line each, in
# $MT_STANDINS/browser.log.
echo "$*" >> "${MT_STANDINS:-/tmp/modtoaster}/browser.log"
