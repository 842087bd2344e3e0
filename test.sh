#!/usr/bin/env bash
# Builds everything and runs all tests under mono; ends with a line "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build TelegramNetIO.sln -nologo -v q || exit 1
out=tests/bin/Debug/net48
run=(mono "$out/xunit.console.exe" "$out/TelegramNetIO.Tests.dll" -parallel none)
[ -z "$DISPLAY" ] && run=(xvfb-run -a "${run[@]}")
log=$(mktemp)
"${run[@]}" 2>&1 | tee "$log"
rc=$?
summary=$(grep -E "Total: [0-9]+" "$log" | tail -1)
rm -f "$log"
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
[ -z "$summary" ] && { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
