#!/usr/bin/env bash
# Arranque: compila, levanta el servidor sustituto (stubs/Servidor) en un puerto libre de 127.0.0.1,
# espera a que conteste y corre el anfitrión (stubs/Host) apuntado a él (BRATALIO_SERVIDOR); al salir
# el anfitrión, detiene el servidor. Lo que escribe el servidor va a la salida de errores.
set -e
cd "$(dirname "$0")/.."
for p in stubs/Servidor/Servidor.csproj stubs/Host/Host.csproj; do
  dotnet build "$p" -nologo -v q >/dev/null || { dotnet build "$p" -nologo -v q | grep -E "error" >&2; exit 1; }
done
puerto=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/Servidor/bin/Debug/net10.0/Servidor.dll --urls "http://127.0.0.1:$puerto" >&2 &
servidor=$!
trap 'kill $servidor 2>/dev/null' EXIT
until curl -s -o /dev/null "http://127.0.0.1:$puerto/"; do
  kill -0 $servidor 2>/dev/null || { echo "el servidor no arrancó" >&2; exit 1; }
  sleep 0.2
done
BRATALIO_SERVIDOR="http://127.0.0.1:$puerto" dotnet stubs/Host/bin/Debug/net10.0/Host.dll
