#!/bin/sh
# Fake desktop app for ExplorerStandIn: copy it beside the example as zenterel.exe. It prints its
# arguments and the list file, then deletes the file, which is the desktop app's job.
echo "fake zenterel.exe args: $*"
[ "$1" = "--file-list" ] && cat "$2" && rm -f "$2"
