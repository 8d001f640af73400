#!/usr/bin/env bash
# Builds the parts, the stand-ins and the tests, sets the stand-ins up (stubs/setup.sh) and runs
# the tests. Run it as the README says: MONO_IOMAP=all xvfb-run -a bash tests/run.sh
set -eu
cd "$(dirname "$0")/.."
dotnet build ModToaster.slnx
bash stubs/setup.sh
dotnet test tests/ModToaster.Tests --no-build
