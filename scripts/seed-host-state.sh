#!/bin/bash
# Seeds the host state that every Windows machine has and Mono's registry lacks: the .NET Framework
# setup key that DotNetFrameworkVersionProvider reads at start (the 4.8 profile Mono provides).
set -e
csharp -e 'using (var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\NET Framework Setup\NDP\v4\Full")) { k.SetValue("Version", "4.8.03761"); k.SetValue("Install", 1); k.SetValue("Release", 528040); }' >/dev/null
