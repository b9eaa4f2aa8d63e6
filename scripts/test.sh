#!/usr/bin/env bash
# Installs what is missing, starts MariaDB and the site (scripts/start.sh), then runs the tests against it.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/start.sh"
dotnet test "$root/tests/Septic.Tests.csproj" -nologo
