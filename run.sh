#!/usr/bin/env bash
# Builds and runs the back end on this machine.
#   ./run.sh start   build, then start the stand-ins, fastcgi-mono-server4 and nginx on 127.0.0.1:8080
#   ./run.sh stop    stop what start started, by the ids it recorded in .run/
#   ./run.sh test    start, run the tests, stop
set -e
cd "$(dirname "$0")"
top=$PWD
run=$top/.run

build() {
    dotnet build src -nologo -v q
    dotnet build stubs/Sites -nologo -v q
}

# waits until $1 answers through nginx from the FastCGI server
wait_for() {
    for i in $(seq 1 120); do
        case $(curl -s -o /dev/null -w '%{http_code}' "$1") in 000|502) ;; *) return 0 ;; esac
        sleep 1
    done
    echo "$1 did not answer" >&2
    return 1
}

start() {
    stop
    build
    mkdir -p "$run"
    # certificate of the https sites stand-in, trusted by the machine (and Mono's store, through ca-certificates-mono); a subject of its own, so that Mono does not take an earlier one for it
    if [ ! -e "$run/sites.crt" ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=www.thieme-connect.com/O=sites stand-in $(date +%s)" \
            -addext subjectAltName=DNS:www.thieme-connect.com -keyout "$run/sites.key" -out "$run/sites.crt" 2>/dev/null
        cp "$run/sites.crt" /usr/local/share/ca-certificates/mobilelib-sites.crt
        update-ca-certificates > /dev/null 2>&1
    fi
    dotnet stubs/Sites/bin/Debug/net10.0/Sites.dll > "$run/sites.log" 2>&1 &
    echo $! > "$run/sites.id"
    # the services' outgoing HTTP goes to the sites stand-in, for this process alone; Encoding.Default is UTF-8
    env LANG=C.UTF-8 http_proxy=http://127.0.0.1:8888 fastcgi-mono-server4 /applications=/:"$top/web" /socket=tcp:127.0.0.1:9000 \
        > "$run/fastcgi.log" 2>&1 &
    echo $! > "$run/fastcgi.id"
    nginx -p "$top/" -c conf/nginx.conf -e .run/nginx-error.log > "$run/nginx.log" 2>&1 &
    echo $! > "$run/nginx.id"
    wait_for http://127.0.0.1:8888/
    wait_for http://127.0.0.1:8080/webServiceModify.asmx
    echo "service listening on http://127.0.0.1:8080/ (e.g. http://127.0.0.1:8080/Service.asmx)"
}

stop() {
    for f in "$run"/*.id; do
        [ -e "$f" ] || continue
        kill "$(cat "$f")" 2>/dev/null || true
        rm -f "$f"
    done
}

case "$1" in
    start) start ;;
    stop) stop ;;
    test)
        trap stop EXIT
        start
        dotnet test tests -nologo
        ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
