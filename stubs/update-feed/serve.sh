#!/bin/sh
# Stand-in (stubs/update-feed) for the maker's update feed server: serves this folder's update.json on the loopback
# address only. Point the setting at it in config.json: "update": { "feedUrl": "http://127.0.0.1:8765/update.json" }.
# Edit update.json ("latestStable" for release builds, "latest" for prerelease builds) to see "available" / "up to date".
cd "$(dirname "$0")" && exec python3 -m http.server "${1:-8765}" --bind 127.0.0.1
