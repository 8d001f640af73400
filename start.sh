#!/usr/bin/env bash
# Starts the program the way a user does here: builds it if needed, sets up the stand-ins
# (stubs/setup.sh), installs it with the example installer host when its registry key is
# missing, and runs it from its install folder on the current display.
set -eu
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"
[ -f install/ModToaster.exe ] || dotnet build ModToaster.slnx
export MONO_IOMAP=all MT_STANDINS=${MT_STANDINS:-/tmp/modtoaster}
bash stubs/setup.sh
export BROWSER="$root/stubs/browser.sh" PATH="$root/stubs/notepad:$PATH"
cd install
if [ "$(csharp -e 'Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brivivia\ModToaster") != null')" != true ]; then
	mono InstallHost.exe install
fi
# Main's single-instance check looks for processes named "ModToaster"; Mono names another mono
# process after its runtime's file, so the runtime runs here under that name.
[ -x ModToaster ] || cp "$(readlink -f "$(command -v mono)")" ModToaster
exec ./ModToaster ModToaster.exe
