#!/usr/bin/env bash
# Prepares what NormeZo needs on this machine (Firebird server, database, registry values),
# then runs the tests or starts the program.
#   ./normezo.sh test    build everything and run the tests
#   ./normezo.sh start   build and start the program
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
OUT="$ROOT/bin/Debug/net48"
SHORT_VERSION=5.0   # Program.ShortVersion: the registry key DBManager reads

# Firebird server on 127.0.0.1:3050 with the SYSDBA password the code names.
if ! pgrep -x firebird >/dev/null; then /etc/init.d/firebird3.0 start >/dev/null; sleep 1; fi
if ! gsec -user SYSDBA -password masterkey -display >/dev/null 2>&1; then
  . /etc/firebird/3.0/SYSDBA.password
  gsec -user SYSDBA -password "$ISC_PASSWORD" -modify SYSDBA -pw masterkey
fi

# A virtual PDF printer (CUPS with cups-pdf) for printing and print preview, which need a printer.
if ! pgrep -x cupsd >/dev/null; then /etc/init.d/cups start >/dev/null; sleep 1; fi
lpstat -p PDF >/dev/null 2>&1 || { lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null; lpadmin -d PDF; }

# create_db FILE SCHEMA: makes a Firebird database from a schema file when it is missing.
create_db() {
  [ -f "$1" ] && return
  mkdir -p "$(dirname "$1")"
  { echo "CREATE DATABASE '$1' USER 'SYSDBA' PASSWORD 'masterkey' PAGE_SIZE 8192 DEFAULT CHARACTER SET UTF8;"; cat "$2"; } | isql-fb -q -b
  chown firebird:firebird "$1"
}

# set_registry KEY NAME=VALUE...: writes HKLM values in Mono's registry store, kept beside the program.
export MONO_REGISTRY_PATH="$OUT/registry"
set_registry() {
  local dir="$MONO_REGISTRY_PATH/LocalMachine/$(echo "$1" | tr 'A-Z\\' 'a-z/')"; shift
  mkdir -p "$dir"
  { echo "<values>"; for kv in "$@"; do echo "<value name=\"${kv%%=*}\" type=\"string\">${kv#*=}</value>"; done; echo "</values>"; } > "$dir/values.xml"
}

dotnet build NormeZo.sln -v q -nologo
create_db "$OUT/database.fdb" "$ROOT/005_NormeZo/database.sql"
set_registry "SOFTWARE\\Normefen\\EvdeTia Pro\\$SHORT_VERSION" DatabaseHost=127.0.0.1 "DatabaseFile=$OUT/database.fdb"

case "${1:-}" in
  test)  LD_PRELOAD="$ROOT/tests/NormeZo.Tests/bin/Debug/net48/libSerialLine.so" MONO_IOMAP=all timeout 1800 xvfb-run -a dotnet test NormeZo.sln --no-build ;;
  start) cd "$OUT" && MONO_IOMAP=all exec mono NormeZo.exe ;;
  *) echo "usage: $0 test|start" >&2; exit 2 ;;
esac
