#!/usr/bin/env bash
# Builds the user32 stand-in and runs the tests on $DISPLAY, with settings, logs and backups
# kept in a temporary folder instead of the user's own.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/libuser32.so stubs/user32.c
export LD_LIBRARY_PATH="$PWD/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export XDG_CONFIG_HOME="$(mktemp -d)"
dotnet test tests
