#!/usr/bin/env bash
# Builds the parts, the stand-ins and the tests, sets the stand-ins up (stubs/setup.sh) and runs
# the tests. Run it as the README says: MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x1024x24" bash tests/run.sh
set -eu
cd "$(dirname "$0")/.."
dotnet build ModToaster.slnx
export MT_STANDINS=${MT_STANDINS:-/tmp/modtoaster}
bash stubs/setup.sh
# As the start command does: the desktop's browser and Notepad are the stand-ins.
export BROWSER="$PWD/stubs/browser.sh" PATH="$PWD/stubs/notepad:$PATH"
dotnet test tests/ModToaster.Tests --no-build
