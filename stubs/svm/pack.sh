#!/bin/sh
# Stand-in for the maker's build of the security appliance packages: packs stubs/svm/ovf/svm.ovf
# with a small text disk into <outdir>/svm-<version>.ova for each version, as OvaAnalyzer reads
# them (ustar; entries .ovf, .vmdk, .mf; a SHA1 manifest, .ovf line first). Skips an up-to-date OVA.
set -e
[ $# -eq 1 ] || { echo "usage: $0 <outdir>" >&2; exit 2; }
src=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1"
for v in 3.1.0.500 3.1.0.600; do
  ova=$1/svm-$v.ova
  [ "$ova" -nt "$src/ovf/svm.ovf" ] && [ "$ova" -nt "$0" ] && continue
  t=$(mktemp -d)
  echo "Stand-in disk of Daldario Security for Virtualization $v: the ESXi host stand-in only counts its bytes." > "$t/svm-disk1.vmdk"
  sed -e "s/@FULLVERSION@/$v/" -e "s/@DISKSIZE@/$(wc -c < "$t/svm-disk1.vmdk")/" "$src/ovf/svm.ovf" > "$t/svm.ovf"
  (cd "$t" && for f in svm.ovf svm-disk1.vmdk; do echo "SHA1($f)= $(sha1sum < $f | cut -d' ' -f1)"; done > svm.mf)
  tar --format=ustar --owner=0 --group=0 -C "$t" -cf "$ova.tmp" svm.ovf svm-disk1.vmdk svm.mf
  mv "$ova.tmp" "$ova"
  rm -rf "$t"
done
