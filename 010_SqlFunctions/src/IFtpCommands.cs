/*
 * Declares a remote-file command set: login and logout, upload, append and download, transfer
 * mode, listing, directory creation, removal and change, file deletion and renaming, and abort.
 */
using System.Data.Common;
using System.Security.Cryptography;
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IFtpCommands
    {
        void Login(string value);

        void Logout(string value);

        void Upload(string path, string localFile, string remoteFile, bool overwrite);

        void Download(string path);

        void SetMode(int mode, string value);

        void ListFiles(string path, string[] entries);

        void MakeDirectory(string path);
        void RemoveDirectory(string path);
        void DeleteFile(string path);

        void RenameFile(string oldName, string newName);

        /// <summary>
        /// Same parameter list as Upload: path, local file, remote file and an overwrite flag.
        /// </summary>
        void Append(string path, string localFile, string remoteFile, bool overwrite);

        void ChangeDirectory(string path, string value);

        void Abort(string value);
    }
}
