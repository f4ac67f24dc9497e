#!/usr/bin/env bash
# Runs the test suite: starts the signing-service stand-in on a loopback port, runs dotnet test
# (net48 under Mono) inside Xvfb, stops the stand-in and prints "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
porta=${SERVICOWS_PORTA:-8790}
dados=$(mktemp -d)
mono stubs/ServicoWS/bin/ServicoWS.exe "$porta" "$dados" > "$dados/servico.log" 2>&1 &
servico=$!
for i in $(seq 1 100); do grep -q ouvindo "$dados/servico.log" && break; sleep 0.2; done
export SERVICOWS_URL="http://127.0.0.1:$porta/" SERVICOWS_DADOS="$dados" LANG=pt_BR.UTF-8 DOTNET_CLI_UI_LANGUAGE=en VSLANG=1033 TASKSCHEDULER_DIR="$dados/tarefas"
xvfb-run -a -s "-screen 0 1024x768x24" dotnet test tests/AssinaSeldeTiaTests.csproj --no-build 2>&1 | tee "$dados/testes.log"
rc=${PIPESTATUS[0]}
kill "$servico"
resumo=$(grep -E "(Passed|Failed)! " "$dados/testes.log" | tail -1)
passou=$(echo "$resumo" | sed -nE 's/.*Passed: *([0-9]+).*/\1/p')
falhou=$(echo "$resumo" | sed -nE 's/.*Failed: *([0-9]+).*/\1/p')
echo "${passou:-0} passed, ${falhou:-0} failed"
[ -n "$resumo" ] || rc=1
exit "$rc"
