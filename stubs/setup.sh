#!/usr/bin/env bash
# Sets up the stand-ins that the program needs on this machine (the README names each):
# the games (folders, registry keys, exes that record their runs), the FTP server with the mod
# catalogues and zips, the metrics web service, the printer, and the browser and Notepad stand-ins.
# Everything lives under $MT_STANDINS (default /tmp/modtoaster). Safe to run again.
set -eu
root=$(cd "$(dirname "$0")/.." && pwd)
S=${MT_STANDINS:-/tmp/modtoaster}
mkdir -p "$S/bin"

# Registry values are written through Mono's own registry (csharp evaluates the lines).
reg() { # reg KEY NAME VALUE ...
	local key=$1 code=""; shift
	while [ $# -gt 0 ]; do code="$code k.SetValue(\"$1\", \"$2\");"; shift 2; done
	csharp -e "var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"$key\"); $code k.Close();" >/dev/null
}

# The games: each exe is the stand-in of stubs/game.
game=$root/stubs/game/bin/game.exe
mkdir -p "$S/zh/Data/Scripts" "$S/zh/Data/INI" "$S/ut2004/system" "$S/bf2/mods"
# The UT2004 state joins "System" to the game folder but records its files lower-cased, as a
# Windows file system would not mind: both names lead to the one folder here.
[ -e "$S/ut2004/System" ] || ln -s system "$S/ut2004/System"
cp "$game" "$S/zh/generals.exe"
cp "$game" "$S/ut2004/System/UT2004.exe"
cp "$game" "$S/bf2/BF2.exe"
for f in game.dat Data/INI/GameData.ini; do [ -e "$S/zh/$f" ] || echo "game file" > "$S/zh/$f"; done
if [ ! -e "$S/.zh-scripts" ]; then
	for f in MultiplayerScripts.scb Scripts.ini SkirmishScripts.scb; do echo "game script $f" > "$S/zh/Data/Scripts/$f"; done
	touch "$S/.zh-scripts"
fi
reg 'SOFTWARE\Electronic Arts\EA Games\Command and Conquer Generals Zero Hour' InstallPath "$S/zh/"
reg 'SOFTWARE\Unreal Technology\Installed Apps\UT2004' Folder "$S/ut2004" Version "${UT2004_VERSION:-3369}"
reg 'SOFTWARE\Electronic Arts\EA Games\Battlefield 2' InstallDir "$S/bf2/"

# The FTP server's data: per game folder its catalogue (written by the program's own
# IndexFileHandler), game.lst and the mod zips, made from the text in stubs/ftp. Every game's
# check for updates fetches game.lst into the one install\game.lst, which only the Zero Hour
# state reads: each folder serves Zero Hour's list.
ftp=$S/ftp
for g in "generals:ModToaster Generals MODS:cncgenerals.mi" "ut2004:ModToaster UT2004 MODS:unrealtournament.mi" "bf2:ModToaster Battlefield MODS:battlefield.mi"; do
	IFS=: read -r src dir mi <<<"$g"
	[ -d "$root/stubs/ftp/$src" ] || continue
	mkdir -p "$ftp/$dir"
	ln -sfn "$dir" "$ftp/$dir\\"
	cp "$root/stubs/ftp/generals/game.lst" "$ftp/$dir/game.lst"
	code="var h = new Mods.IndexFileHandler(\"$ftp/$dir/$mi\", true);"
	while IFS='|' read -r name zip url; do
		code="$code h.Add(new Mods.IndexNode(\"$name\", \"$zip\", \"$url\"));"
		[ -d "$root/stubs/ftp/$src/$name" ] || continue
		tmp=$(mktemp -d)
		cp -r "$root/stubs/ftp/$src/$name/." "$tmp/"
		convert -size 217x81 "xc:#$(printf %s "$name" | md5sum | cut -c1-6)" "$tmp/$name.jpg"
		rm -f "$ftp/$dir/$zip"
		(cd "$tmp" && /usr/bin/python3 -m zipfile -c "$ftp/$dir/$zip" *)
		rm -rf "$tmp"
	done < "$root/stubs/ftp/$src/catalogue.txt"
	csharp -r:"$root/install/Mods.dll" -e "$code" >/dev/null
done
ftpuser=modtoaster ftppass=toaster2
if ! (exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null; then
	nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -w -d "$ftp" -u $ftpuser -P $ftppass > "$S/ftp.out" 2>&1 &
fi

# The metrics web service (MTLogger.asmx) stand-in.
if ! (exec 3<>/dev/tcp/127.0.0.1/8088) 2>/dev/null; then
	nohup /usr/bin/python3 "$root/stubs/metrics.py" 8088 "$S/metrics.log" > "$S/metrics.out" 2>&1 &
fi

# The printer: Debian's CUPS with its PDF printer as the default queue; jobs land in ~/PDF.
pgrep -x cupsd >/dev/null || cupsd
for i in $(seq 50); do lpstat -r >/dev/null 2>&1 && break; sleep 0.1; done
if ! lpstat -p PDF >/dev/null 2>&1; then
	lpadmin -p PDF -v cups-pdf:/ -E -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
	lpadmin -d PDF
fi

# Wait for both servers.
for port in 21 8088; do
	for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && continue 2; sleep 0.1; done
	echo "setup: no server on port $port (see $S/*.out)" >&2; exit 1
done
