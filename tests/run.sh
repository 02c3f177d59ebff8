#!/usr/bin/env bash
# Builds the updater and runs each case in a fresh folder beside a copy of its exe; run under xvfb-run -a.
cd "$(dirname "$0")/.." && xbuild AmarPOSUpdater.csproj >/dev/null || exit 1
export MONO_IOMAP=all
top=$PWD pass=0 fail=0

# The id of the visible window titled exactly $1, waiting up to 30 s for it.
window() {
  for i in $(seq 60); do
    for w in $(xdotool search --onlyvisible --name . 2>/dev/null); do
      [ "$(xdotool getwindowname "$w" 2>/dev/null)" = "$1" ] && echo "$w" && return 0
    done
    sleep 0.5
  done
  return 1
}

case_start() {
  mono AmarPOSUpdater.exe & pids="$pids $!"
  window "Amar Pro пограмын шинэчлэлт - $(date +%Y)" >/dev/null && [ -d Backup ] && [ -d LastUpdated ]
}

for c in start; do
  dir=$(mktemp -d) && cp bin/AmarPOSUpdater.exe "$dir" && cd "$dir" && pids=
  if case_$c; then pass=$((pass + 1)); echo "ok $c"; else fail=$((fail + 1)); echo "FAILED $c"; fi
  kill $pids 2>/dev/null; wait
  cd "$top" && rm -rf "$dir"
done
echo "$pass passed, $fail failed"
[ $fail = 0 ]
