#!/usr/bin/env bash
# Builds the library, the xsp4 stand-in and the tests, then runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/SyleTo.WebControls.Tests.csproj -nologo -v q
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/SyleTo.WebControls.Tests.dll -noshadow
