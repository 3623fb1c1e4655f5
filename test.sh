#!/usr/bin/env bash
# Builds the whole solution and runs every test project; ends with "N passed, N failed".
set -u
cd "$(dirname "$0")"
dotnet build EnterpriseApplications.sln -nologo -v q || exit 1
passed=0; failed=0; status=0; failures=""
# keeps each failed test with the first lines of its message, printed again at the end
# Mono's LDAP client (under System.DirectoryServices) throws now and then in a connection's finalizer, and Mono ends the whole
# process on an exception thrown there: the runner is started from a copy whose configuration keeps the legacy policy, which goes on
runner=$(mktemp -d)
cp "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/"* "$runner"
sed -i 's|<runtime>|<runtime><legacyUnhandledExceptionPolicy enabled="1" />|' "$runner/xunit.console.exe.config"
# a runner under Mono has hung now and then: one that has not ended a minute after its tests finished, or 40 minutes after
# its start, prints the stacks of its threads (Mono does on SIGQUIT) and is stopped; the tests it started and did not finish
# fail, and where it printed no totals they are counted from its lines of each test
run_net48() {
  local log pid waited=0 rc=0
  log=$(mktemp)
  mono "$runner/xunit.console.exe" "$1" -verbose > "$log" 2>&1 & pid=$!
  while kill -0 "$pid" 2>/dev/null && [ "$waited" -lt 2400 ]; do
    grep -q '^  Finished: ' "$log" && [ "$waited" -lt 2340 ] && waited=2340
    sleep 5; waited=$((waited + 5))
  done
  if kill -0 "$pid" 2>/dev/null; then
    kill -QUIT "$pid"; sleep 10; kill -9 "$pid"; echo >> "$log"
    sed -nE 's/^ *(.*) \[STARTING\]$/\1/p' "$log" | sort > "$log.started"
    sed -nE 's/^ *(.*) \[FINISHED\] Time: .*/\1/p' "$log" | sort | comm -23 "$log.started" - | sed 's/^/[FAIL] not ended: /' >> "$log"
    grep -q '^=== TEST EXECUTION SUMMARY ===' "$log" ||
      echo "   $(basename "$1" .dll) (its runner stopped)  Total: $(wc -l < "$log.started"), Errors: 0, Failed: $(grep -c '\[FAIL\]' "$log")" >> "$log"
  fi
  wait "$pid" || grep -qE 'Total: [0-9]+, Errors: 0, Failed: 0([^0-9]|$)' "$log" || rc=1
  grep -vE '\[(STARTING|FINISHED)\]' "$log"; rm -f "$log" "$log.started"
  return $rc
}
collect() { local f; f=$(echo "$out" | grep -E -A4 '\[FAIL\]|^ +Failed [A-Za-z]') && failures="$failures$f"$'\n'; }
for proj in tests/*/*.csproj; do
  if grep -q '<TargetFramework>net48<' "$proj"; then
    name=$(basename "$proj" .csproj)
    dll=$(dirname "$proj")/bin/Debug/net48/$name.dll
    out=$(run_net48 "$dll") || status=1
    echo "$out"
    collect
    line=$(echo "$out" | grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' | tail -1)
    t=$(echo "$line" | sed -E 's/Total: ([0-9]+).*/\1/'); f=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+)/\1/')
    [ -n "$t" ] || { status=1; continue; }
    passed=$((passed + t - f)); failed=$((failed + f))
  else
    out=$(dotnet test "$proj" --no-build -nologo 2>&1) || status=1
    echo "$out"
    collect
    line=$(echo "$out" | grep -oE 'Failed: +[0-9]+, Passed: +[0-9]+' | tail -1)
    [ -n "$line" ] || { status=1; continue; }
    failed=$((failed + $(echo "$line" | sed -E 's/Failed: +([0-9]+).*/\1/')))
    passed=$((passed + $(echo "$line" | sed -E 's/.*Passed: +([0-9]+)/\1/')))
  fi
done
[ -z "$failures" ] || printf 'Failed tests:\n%s\n' "$failures"
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && exit $status || exit 1
