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
collect() { local f; f=$(echo "$out" | grep -E -A4 '\[FAIL\]|^ +Failed [A-Za-z]') && failures="$failures$f"$'\n'; }
for proj in tests/*/*.csproj; do
  if grep -q '<TargetFramework>net48<' "$proj"; then
    name=$(basename "$proj" .csproj)
    dll=$(dirname "$proj")/bin/Debug/net48/$name.dll
    out=$(mono "$runner/xunit.console.exe" "$dll" 2>&1) || status=1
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
