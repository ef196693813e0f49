#!/usr/bin/env python3
"""Checks the README's list of first-commit .cs files left out of the build against the build itself.

The build's files are the Compile items MSBuild gives for each project of WebReports.slnx; the first commit's .cs
files are those of the repository's root commit still in the tree. The README's list is the section
"### First-commit files left out of the build": in each of its bullets, a backticked path from a part's folder
(NNN_...) ending in .cs names a file, one ending in / every such file under that folder, and a bare file name a file
beside the bullet's last named one. Prints what differs; exit code 1 when anything does.
"""
import json
import os
import re
import subprocess
import sys

root = os.path.abspath(os.path.join(os.path.dirname(__file__), ".."))
os.chdir(root)

projects = re.findall(r'Path="([^"]+\.csproj)"', open("WebReports.slnx").read())
built = set()
for project in projects:
    out = subprocess.run(["dotnet", "msbuild", project, "-getItem:Compile"], capture_output=True, text=True, check=True).stdout
    for item in json.loads(out)["Items"].get("Compile", []):
        built.add(os.path.relpath(item["FullPath"], root))

first = subprocess.run(["git", "rev-list", "--max-parents=0", "HEAD"], capture_output=True, text=True, check=True).stdout.split()[0]
files = subprocess.run(["git", "ls-tree", "-r", "--name-only", first], capture_output=True, text=True, check=True).stdout.split("\n")
first_cs = {f for f in files if f.endswith(".cs") and os.path.exists(f)}
left_out = first_cs - built

readme = open("README.md").read()
section = readme.split("### First-commit files left out of the build", 1)[1]
section = re.split(r"\n#{2,3} ", section, 1)[0]
listed = set()
for bullet in re.split(r"\n- ", section):
    folder = None
    for path in re.findall(r"`([^`\s]+)`", bullet):
        if re.match(r"\d{3}_", path) and path.endswith("/"):
            listed |= {f for f in first_cs if f.startswith(path)}
        elif re.match(r"\d{3}_", path) and path.endswith(".cs"):
            listed.add(path)
            folder = os.path.dirname(path)
        elif "/" not in path and path.endswith(".cs") and folder:
            listed.add(folder + "/" + path)

missing = sorted(left_out - listed)
wrong = sorted(listed - left_out)
for f in missing:
    print("left out but not in the README:", f)
for f in wrong:
    print("in the README but built (or no first-commit file):", f)
print("%d first-commit .cs files left out, %d listed" % (len(left_out), len(listed)))
sys.exit(1 if missing or wrong else 0)
