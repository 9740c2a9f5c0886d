#!/usr/bin/env bash
# Starts the program as its users run it, against the stand-ins of stubs/ on 127.0.0.1: builds it,
# starts the S3 stand-in (stubs/s3) and the CloudFront stand-in (stubs/cloudfront), points the user
# settings S3Host/S3Port and CloudFrontHost/CloudFrontPort at them, and runs S3Transfer.exe with
# Mono under Xvfb, in the build folder that holds the data files it reads at start.
# Usage: stubs/start.sh   (S3_STANDIN_PORT, CLOUDFRONT_STANDIN_PORT: default 9000, 9001)
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/S3Transfer.csproj" -nologo -v quiet > /dev/null
out="$root/bin/Debug/net48"
s3port=${S3_STANDIN_PORT:-9000}
cfport=${CLOUDFRONT_STANDIN_PORT:-9001}
state="${XDG_DATA_HOME:-$HOME/.local/share}/S3Transfer"
s3pid=$("$root/stubs/s3/start.sh" "$s3port" "$state/s3-standin")
node "$root/stubs/cloudfront/server.js" "$cfport" > "$state/cloudfront-standin.log" 2>&1 &
cfpid=$!
trap 'kill $s3pid $cfpid 2>/dev/null' EXIT

# Mono keeps the user settings of $out/S3Transfer.exe in this file (company folder, then the exe's
# name and the SHA-1 of its file URL).
hash=$(printf %s "file://$out/S3Transfer.exe" | sha1sum | cut -c1-40)
python3 - "$state/S3Transfer.exe_Url_$hash/user.config" "$s3port" "$cfport" <<'PY'
import os, sys, xml.etree.ElementTree as ET
path, s3port, cfport = sys.argv[1:]
if not os.path.exists(path):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'w') as f:
        f.write('<?xml version="1.0" encoding="utf-8"?><configuration><configSections>'
                '<sectionGroup name="userSettings" type="System.Configuration.UserSettingsGroup, System, '
                'Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"><section '
                'name="S3Transfer.Properties.Settings" type="System.Configuration.ClientSettingsSection, '
                'System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" '
                'requirePermission="false" /></sectionGroup></configSections><userSettings>'
                '<S3Transfer.Properties.Settings /></userSettings></configuration>')
tree = ET.parse(path)
group = tree.find('userSettings/S3Transfer.Properties.Settings')
for name, value in (('S3Host', '127.0.0.1'), ('S3Port', s3port),
                    ('CloudFrontHost', '127.0.0.1'), ('CloudFrontPort', cfport)):
    setting = group.find("setting[@name='%s']" % name)
    if setting is None:
        setting = ET.SubElement(group, 'setting', name=name, serializeAs='String')
        ET.SubElement(setting, 'value')
    setting.find('value').text = value
tree.write(path, encoding='utf-8', xml_declaration=True)
PY
cd "$out"
MONO_IOMAP=all xvfb-run -a mono S3Transfer.exe
