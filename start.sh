#!/usr/bin/env bash
# Starts the R-GAIT device stand-in and the host example together: ./start.sh [seconds]
# The app's data folder is example/data; its network settings are pointed at the stand-in on this
# machine's loopback. Lines typed here reach the app as key-code messages from the device.
set -e
cd "$(dirname "$0")"
port=${RGAIT_PORT:-18081}
dotnet build example -nologo -v q
dotnet build stubs/RGaitDevice -nologo -v q
data="$PWD/example/data"
mkdir -p "$data/SaveData/Settings"
printf '{"Url":"127.0.0.1","HttpPort":%s,"Parameter":"Client?Session=User&Speed=20","HttpTimeout":5000,"AutoConnect":true}' "$port" \
    > "$data/SaveData/Settings/NetworkSettings.asset"
dotnet stubs/RGaitDevice/bin/Debug/net10.0/RGaitDevice.dll "$port" <&0 &
device=$!
trap 'kill $device 2>/dev/null' EXIT
sleep 1
UNITY_PERSISTENT_DATA_PATH="$data" dotnet example/bin/Debug/net10.0/Example.dll "$@"
