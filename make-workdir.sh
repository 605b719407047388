#!/usr/bin/env bash
# Makes the service's working folder DIR: under Mono on Linux the Windows paths the code reads and writes
# (C:\Solnora Com\...\Homework/5.jpg) are folder names relative to the working directory. Puts the blank
# placeholder images from img/ where the code reads them.
set -euo pipefail
img="$(cd "$(dirname "$0")/img" && pwd)"
mkdir -p "$1" && cd "$1"
mkdir -p 'C:\Solnora Com\eduindialogin\Homework' 'C:\Solnora Com\eduindialogin\HomeworkCheckStudents' \
  'C:\Solnora Com\eduindialogin\UploadVideoByApp' 'C:/FinalFile/EduIndiaService/UploadFile' \
  'C:\Solnora Com\WellaToService\img' 'C:\Solnora Com\EduIndiaService\img'
cp "$img/NoDoc.png" "$img/LiveClass.png" 'C:\Solnora Com\WellaToService\img/'
cp "$img/Photo.jpg" 'C:\Solnora Com\EduIndiaService\img/'
