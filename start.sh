#!/usr/bin/env bash
# Builds the program and the user32 stand-in, then starts the program under Mono on $DISPLAY.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/libuser32.so stubs/user32.c
dotnet build src -nologo -v q
LD_LIBRARY_PATH="$PWD/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" exec mono src/bin/Debug/net48/IronEmailsListTools.exe
