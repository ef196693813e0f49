/*
 * Declares file-system style commands on string paths: delete, create, remove, copy, append, move,
 * link, rename, set attributes and change directory. CopyFile and AppendFile share one signature
 * with a target, a mode string and an overwrite flag. RenameFile takes an index instead of a path.
 */
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IPathCommands
  {
    void DeleteFile(string path);

    void DeleteFolder(string path);

    void CopyFile(string path, string target, string mode, bool overwrite);

    void CreateFolder(string path);

    void RenameFile(int index, string name);

    void SetAttributes(string path, string[] attributes);

    void RemoveFolder(string path);

    void RemoveFile(string path);

    void ChangeDirectory(string path);

    void MoveFile(string path, string target);

    void AppendFile(string path, string target, string mode, bool overwrite);

    void LinkFile(string path, string target);
      }
}
