#!/usr/bin/env bash
# Builds the updater and runs each case in a fresh folder beside a copy of its exe. Run it under
# xvfb-run -a -s -noreset: a display that resets when a case's last window closes can refuse the next case.
cd "$(dirname "$0")/.." && xbuild AmarPOSUpdater.csproj >/dev/null && mkdir -p bin/served &&
  mcs -target:winexe -r:System.Windows.Forms -out:bin/served/SmartStore.exe stubs/SmartStore.cs || exit 1
# The stand-in server's certificate, trusted in a Mono store of the tests' own.
export MONO_IOMAP=all XDG_CONFIG_HOME=$PWD/bin/config
rm -rf bin/config && openssl req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=file.majorsoft.example \
  -addext subjectAltName=DNS:file.majorsoft.example -keyout bin/key.pem -out bin/cert.pem 2>/dev/null &&
  cert-sync --user bin/cert.pem >/dev/null || exit 1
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

# Presses Return on window $1; xdotool stays a second so that no process ends while the updater lists them.
# A window that Return closes is gone before the key's release reaches it: xdotool's error then says nothing.
press() {
  xdotool key --window "$1" Return sleep 1 2>/dev/null || sleep 1
}

# Starts the stand-in download server on folder $1, logging its requests, and the updater that reaches it
# through its proxy setting; sets w to the updater's window once it can take keys.
start() {
  python3 "$top/stubs/fileserver.py" "$1" 8765 "$top/bin/cert.pem" "$top/bin/key.pem" 2>requests.log & pids="$pids $!"
  http_proxy=http://127.0.0.1:8765 mono AmarPOSUpdater.exe & updater=$! pids="$pids $!"
  w=$(window "Amar Pro пограмын шинэчлэлт - $(date +%Y)")
}

# Whether process $1 ends within 10 s.
ended() {
  for i in $(seq 20); do
    ps -o stat= -p "$1" | grep -qv Z || return 0
    sleep 0.5
  done
  return 1
}

case_start() {
  start none && [ -d Backup ] && [ -d LastUpdated ]
}

case_update() {
  printf old > SmartStore.exe
  start "$top/bin/served" && press "$w" && window "Татсан хувь : 100%." >/dev/null &&
    w=$(window "Амжилттай татагдлаа.") && press "$w" && window SmartStore >/dev/null &&
    ended $updater &&
    cmp -s SmartStore.exe "$top/bin/served/SmartStore.exe" && [ "$(cat Backup/SmartStore.exe)" = old ]
}

case_running() {
  cp /bin/sleep SmartStore.exe
  ./SmartStore.exe 60 & pids="$pids $!"
  start "$top/bin/served" && press "$w" && window OK >/dev/null &&
    [ ! -s requests.log ] && [ -z "$(ls Backup)" ]
}

case_error() {
  printf old > SmartStore.exe
  start none && press "$w" && window "алдаа гарлаа" >/dev/null &&
    [ "$(cat SmartStore.exe)" = old ]
}

for c in start update running error; do
  dir=$(mktemp -d) && cp bin/AmarPOSUpdater.exe "$dir" && cd "$dir" && pids=
  if case_$c; then pass=$((pass + 1)); echo "ok $c"; else fail=$((fail + 1)); echo "FAILED $c"; fi
  kill $pids $(pgrep -f "$dir.SmartStore.exe") 2>/dev/null; wait
  cd "$top" && rm -rf "$dir"
done
echo "$pass passed, $fail failed"
[ $fail = 0 ]
