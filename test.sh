#!/bin/bash
# Builds the back end and runs its tests against the running program: starts PostgreSQL and the host
# on a fresh database (start.sh --reset), runs the xunit tests, then stops the host.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
"$ROOT/start.sh" --reset
trap '"$ROOT/stop.sh"' EXIT
SELMELIN_ROOT="$ROOT" dotnet test "$ROOT/tests/SELMELIN.Api.Tests.csproj" -nologo "$@"
