#!/usr/bin/env bash
# Starts MCI: builds it first if needed, then runs MCI.exe with Mono from its output folder,
# under xvfb-run when there is no display.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="$here/src/bin/Debug/net48"
if [ ! -f "$out/MCI.exe" ] || [ -n "$(find "$here/src" "$here/stubs" -newer "$out/MCI.exe" -type f -not -path '*/bin/*' -not -path '*/obj/*' | head -1)" ]; then
  dotnet build "$here/src/MCI.csproj"
fi
cd "$out"
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then
  exec mono MCI.exe "$@"
else
  exec xvfb-run -a mono MCI.exe "$@"
fi
