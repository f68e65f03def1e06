#!/usr/bin/env bash
# Builds and starts the site: MariaDB (database, user and schema of ConnString), the WeChat platform
# stand-in, the Mono FastCGI server on web/ and nginx on 127.0.0.1:80. Safe to run again: it
# restarts what it started.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
mkdir -p "$RUN" web/images/bill

dotnet build Enterprise.csproj -nologo -v q
dotnet build stubs/WeiXinServer/WeiXinServer.csproj -nologo -v q -o "$RUN/weixinserver"

setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" web/Configs/system.config; }
conn() { setting ConnString | tr ';' '\n' | sed -n "s/^$1=//p"; }

if ! mysqladmin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe > "$RUN/mariadb.log" 2>&1 &)
    for i in $(seq 60); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
DB=$(conn Database); DBUSER=$(conn "User ID"); DBPASS=$(conn Password)
mysql -uroot <<SQL
CREATE DATABASE IF NOT EXISTS \`$DB\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS '$DBUSER'@'localhost' IDENTIFIED BY '$DBPASS';
CREATE USER IF NOT EXISTS '$DBUSER'@'%' IDENTIFIED BY '$DBPASS';
GRANT ALL ON \`$DB\`.* TO '$DBUSER'@'localhost';
GRANT ALL ON \`$DB\`.* TO '$DBUSER'@'%';
SQL
mysql -uroot "$DB" < db/schema.sql

stop() { [ -f "$RUN/$1.pid" ] && kill "$(cat "$RUN/$1.pid")" 2>/dev/null; rm -f "$RUN/$1.pid"; sleep 1; }
stop weixinserver || true
# The tokens kept in the database came from the stand-in that is stopped here: they are void now.
mysql -uroot "$DB" -e "DELETE FROM w_wechat_token"
nohup mono "$RUN/weixinserver/WeiXinServer.exe" 9002 "$(setting DomainUrl)" > "$RUN/weixinserver.log" 2>&1 &
echo $! > "$RUN/weixinserver.pid"

stop fastcgi || true
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:9001 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

service nginx stop > /dev/null 2>&1 || true
[ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null && sleep 1 || true
sed -e "s#@ROOT@#$ROOT#g" -e "s#@RUN@#$RUN#g" nginx/site.conf > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf"

# The first request compiles the views; wait until the site answers.
for i in $(seq 120); do
    code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1/Phone/StudentPay/VaildCode.aspx || true)
    [ "$code" = 200 ] && break
    sleep 1
done
echo "The site is at http://127.0.0.1/Phone/Default.aspx (status $code); logs in .run/ and web/log/"
