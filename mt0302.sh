#!/bin/bash
# MT0302: ./mt0302.sh test            installs what is missing, sets up the database, builds, runs the tests
#         ./mt0302.sh start [MT0301]  the same set-up, then starts the program
set -e
cd "$(dirname "$0")"
PKGS="mono-devel xvfb xauth postgresql fonts-ipafont-gothic xdotool"
dpkg -s $PKGS >/dev/null 2>&1 || { apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $PKGS; }
db/setup.sh
export MONO_IOMAP=all
case "$1" in
  test)  xvfb-run -a -s "-screen 0 1280x800x24" dotnet test tests/MT0302.Tests/MT0302.Tests.csproj ;;
  start) dotnet build MT0302.csproj -nologo -v q && mono bin/Debug/net48/MT0302.exe "${@:2}" ;;
  *)     echo "usage: $0 test | start [MT0301]"; exit 2 ;;
esac
