#!/usr/bin/env bash
# Builds Zaltenor.Mail, its stand-ins, tests and example for net48 with the dotnet SDK, then runs
# the tests with xunit's net48 console runner under Mono, inside Xvfb since the controls need a
# display. Installs Debian's mono-complete, xvfb and libgdiplus when they are missing. Ends with
# the line "N passed, N failed" and exits non-zero when the build breaks or a test fails.
set -euo pipefail
cd "$(dirname "$0")"

missing=()
for package in mono-complete xvfb xauth libgdiplus; do
  dpkg -s "$package" >/dev/null 2>&1 || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

dotnet build tests/Zaltenor.Mail.Tests -c Release -nologo -v q
dotnet build example -c Release -nologo -v q

runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
status=0
xvfb-run -a mono "$runner" tests/Zaltenor.Mail.Tests/bin/Release/net48/Zaltenor.Mail.Tests.dll -noshadow 2>&1 | tee "$log" || status=$?

# The runner's summary: "Total: 12, Errors: 0, Failed: 1, Skipped: 0, ..."
summary=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' "$log" | tail -n 1 || true)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
rm -f "$log"
if [ -z "$summary" ]; then
  echo "0 passed, 1 failed"
  exit 1
fi
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
[ "$status" -eq 0 ] && [ "$((failed + errors))" -eq 0 ]
