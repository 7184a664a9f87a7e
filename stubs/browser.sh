#!/bin/sh
# Stand-in for the web browser that the registry's http open command names: it appends each URL
# it is given to a log file ($BROWSER_LOG, else browser.log in $appdata).
echo "$1" >> "${BROWSER_LOG:-${appdata:-/tmp}/browser.log}"
