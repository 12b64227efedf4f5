#!/usr/bin/env bash
# Runs the given command with stubs/modemlines.c preloaded, so that Mono's SerialPort can open
# a pseudo-terminal as its serial port; builds the library first when it is missing.
set -e
lib="$(cd "$(dirname "$0")" && pwd)/bin/modemlines.so"
if [ ! -f "$lib" ]; then
    mkdir -p "$(dirname "$lib")"
    gcc -shared -fPIC -O2 -o "$lib" "$(dirname "$lib")/../modemlines.c" -ldl
fi
LD_PRELOAD="$lib${LD_PRELOAD:+:$LD_PRELOAD}" exec "$@"
