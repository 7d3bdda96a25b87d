# Stops the VPN program named after "killapp =" in the arguments; with -LogVpnComeFrom it also
# notes the stop in OpenVPNCome.log.
$name = $args[[array]::IndexOf($args, 'killapp') + 2]
Get-Process -Name $name -ErrorAction SilentlyContinue | Stop-Process -Force
if ($args -contains '-LogVpnComeFrom') { Add-Content -Path 'OpenVPNCome.log' -Value "$(Get-Date) stopped $name" }
