#!/usr/bin/env bash
# Installs the stand-in servers, starts them on 127.0.0.1, builds and runs the tests, and stops
# the servers again.
set -eu
cd "$(dirname "$0")"
npm ci --prefix stubs --no-audit --no-fund
data=$(mktemp -d)
mkdir "$data/mail" "$data/s3"
stubs/node_modules/.bin/maildev -s 2525 --ip 127.0.0.1 -w 1080 --web-ip 127.0.0.1 --incoming-user me@example.com --incoming-pass secret --mail-directory "$data/mail" > "$data/maildev.log" 2>&1 < /dev/null &
maildev=$!
stubs/node_modules/.bin/s3rver -d "$data/s3" -a 127.0.0.1 -p 4568 > "$data/s3rver.log" 2>&1 < /dev/null &
s3rver=$!
trap 'kill $maildev $s3rver; rm -rf "$data"' EXIT
for port in 2525 1080 4568; do
    timeout 60 bash -c "until (exec 3<>/dev/tcp/127.0.0.1/$port) 2> /dev/null; do sleep 0.5; done"
done
export AWS_ENDPOINT_URL_S3=http://127.0.0.1:4568
dotnet test backend.slnx
