#!/usr/bin/env bash
# Builds every part (the plug-ins, the proxy, the modeler's stand-in) and runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RALRORIO.slnx -nologo -v q
MONO_IOMAP=all xvfb-run -a mono tests/bin/Debug/net48/xunit.console.exe tests/bin/Debug/net48/RALRORIO.Tests.dll -noshadow
