#!/bin/sh
# Linux stand-in for zenterel.exe beside ExplorerStandIn (install it there as zenterel.exe): starts the built desktop app (001).
exec dotnet "$(dirname "$(readlink -f "$0")")/../../../../../Zenterel.App.Ui/bin/Debug/net10.0/zenterel.dll" "$@"
