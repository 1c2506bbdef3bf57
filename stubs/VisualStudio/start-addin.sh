#!/bin/sh
# Start script for the add-in (part of the VisualStudioHost stand-in, not the product): builds the
# IDE stand-in (which brings the add-in) and the signature service stand-in, points the add-in's
# WebServiceURL registry value (HKLM\Software\ZalriLio\pInvoke.net, kept by Mono in files under
# MONO_REGISTRY_PATH) at the service on 127.0.0.1, starts the service and runs the IDE stand-in
# on the current display. Usage: start-addin.sh [port]   (OUT=dir chooses the build folder)
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
out=${OUT:-$(mktemp -d)}
port=${1:-8731}
dotnet build "$root/stubs/VisualStudio/VisualStudioHost.csproj" -p:ObjRoot=$out -v:q -nologo
dotnet build "$root/stubs/PInvokeService/PInvokeService.csproj" -p:ObjRoot=$out -v:q -nologo
export MONO_REGISTRY_PATH=$out/registry
key=$MONO_REGISTRY_PATH/LocalMachine/software/zalrilio/pinvoke.net
mkdir -p $key
printf '<values>\n<value name="WebServiceURL" type="string">http://127.0.0.1:%s/pinvokeservice.asmx</value>\n</values>\n' $port > $key/values.xml
mono $out/PInvokeService/bin/Debug/net48/PInvokeService.exe $port &
service=$!
trap 'kill $service' EXIT
MONO_IOMAP=all mono $out/VisualStudioHost/bin/Debug/net48/VisualStudioHost.exe
