#!/bin/bash
# Installs what is missing, builds the solution and runs the tests under Mono.
# Prints one line "N passed, N failed"; exits 1 when a test fails or the build breaks.
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
bash scripts/setup.sh || exit 1
dotnet build Luck.sln -nologo -v:q -clp:NoSummary || { echo "0 passed, 1 failed"; exit 1; }
[ -f scripts/stubs.sh ] && bash scripts/stubs.sh start
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
mono "$runner" tests/Luck.Tests/bin/Luck.Tests.dll -noshadow -xml TestResults.xml "$@"
python3 - <<'PY'
import xml.etree.ElementTree as E, sys
try:
    a = E.parse('TestResults.xml').getroot().find('assembly')
    p, f = int(a.get('passed')), int(a.get('failed')) + int(a.get('errors', 0))
except Exception:
    p, f = 0, 1
print(f"{p} passed, {f} failed")
sys.exit(1 if f or p == 0 else 0)
PY
