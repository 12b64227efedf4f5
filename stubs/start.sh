#!/usr/bin/env bash
# Starts the gauge stand-in on /tmp/ttyGAUGE, then the WaveConfigurator window with the modem-line
# library preloaded (stubs/preload.sh); the stand-in stops when the window closes.
# Build first (dotnet build); under no display run it with xvfb-run -s -noreset.
set -e
root="$(cd "$(dirname "$0")/.." && pwd)"
rm -f /tmp/ttyGAUGE
"$root/stubs/preload.sh" mono "$root/stubs/GaugeStandIn/bin/Debug/net48/GaugeStandIn.exe" /tmp/ttyGAUGE &
gauge=$!
trap 'kill $gauge 2>/dev/null; rm -f /tmp/ttyGAUGE' EXIT
while [ ! -L /tmp/ttyGAUGE ]; do kill -0 $gauge; sleep 0.1; done
"$root/stubs/preload.sh" mono "$root/WaveConfigurator/bin/Debug/net48/WaveConfigurator.exe"
