#!/usr/bin/env bash
# Builds the module and its tests, then runs the tests under Mono (they start the example site themselves).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build -v q -nologo "$root/tests/LanraVexGallery.Tests/LanraVexGallery.Tests.csproj"
[ -f "$root/src/node_modules/jquery/dist/jquery.min.js" ] || npm install --silent --no-save --no-package-lock --prefix "$root/src" jquery >/dev/null
mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    "$root/tests/LanraVexGallery.Tests/bin/Debug/net48/LanraVexGallery.Tests.dll" -parallel none
