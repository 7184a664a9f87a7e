#!/bin/sh
# Starts the program from the repository root (the folder that holds res/), after a build.
# On Xvfb unless DISPLAY names an X server.
cd "$(dirname "$0")"
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="$PWD/stubs/registry"
export appdata="${appdata:-$HOME/.nce-appdata}"
mkdir -p "$appdata"
dotnet build NewConceptEnglish.csproj -v q -nologo || exit 1
if [ -n "$DISPLAY" ]; then
    exec mono bin/Debug/net48/NewConceptEnglish.exe
else
    exec xvfb-run -a -s "-screen 0 1280x1024x24" mono bin/Debug/net48/NewConceptEnglish.exe
fi
