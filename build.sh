#!/usr/bin/env bash
# Builds the solution and the native stand-ins, then runs the tests under Mono.
# Ends with the line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
for mk in stubs/*/Makefile; do
  [ -e "$mk" ] && make -s -C "$(dirname "$mk")"
done
dotnet build Vision.sln -nologo -v q -clp:ErrorsOnly
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly
out=tests/bin/Debug
for dir in "$out" example/bin/Debug; do
  for so in stubs/*/*.so; do
    [ -e "$so" ] && cp "$so" "$dir/"
  done
  # ImageProcessManager imports the image library only when myLibs/ImgProcLib.dll is in the working folder.
  mkdir -p "$dir/myLibs" && cp stubs/ImgProcLib/libImgProcLib.so "$dir/myLibs/ImgProcLib.dll"
done
if [ "$(uname -m)" = "x86_64" ]; then
  for so in ~/.nuget/packages/opencvsharp4.official.runtime.linux-x64/*/runtimes/linux-x64/native/*.so; do
    [ -e "$so" ] && cp "$so" "$out/"
  done
fi
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
(cd "$out" && mono "$runner" Tests.dll -noshadow -xml results.xml) || true
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
total, failed, skipped = int(a.get("total")), int(a.get("failed")) + int(a.get("errors", "0")), int(a.get("skipped"))
print(f"{total - failed - skipped} passed, {failed} failed, {skipped} skipped")
sys.exit(1 if failed or total == 0 else 0)
PY
