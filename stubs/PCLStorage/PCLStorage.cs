// Stand-in for PCLStorage (FileSystem.Current, IFileSystem, IFolder, IFile and their enums): async
// file and folder access over System.IO. LocalStorage is the user's Personal folder.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists,
        OpenIfExists
    }

    public enum NameCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
        IFolder RoamingStorage { get; }
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default);
        Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// PCLStorage's IFolder also has GetFolderAsync, GetFilesAsync and GetFoldersAsync, and its
    /// IFile has RenameAsync; this stub declares none of them.
    /// </summary>
    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default);
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default);
        Task DeleteAsync(CancellationToken cancellationToken = default);
    }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default);
        Task DeleteAsync(CancellationToken cancellationToken = default);
        Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default);
    }

    public static class FileSystem
    {
        private static readonly Lazy<IFileSystem> Instance = new Lazy<IFileSystem>(() => new FileSystemFileSystem());

        public static IFileSystem Current => Instance.Value;
    }

    internal static class UniqueName
    {
        /// <summary>"name (2).ext", "name (3).ext", ... : the first that is free in the folder.</summary>
        public static string Next(string folder, string desiredName)
        {
            var stem = System.IO.Path.GetFileNameWithoutExtension(desiredName);
            var extension = System.IO.Path.GetExtension(desiredName);
            for (var n = 2; ; n++)
            {
                var candidate = $"{stem} ({n}){extension}";
                var full = System.IO.Path.Combine(folder, candidate);
                if (!File.Exists(full) && !Directory.Exists(full))
                    return candidate;
            }
        }
    }

    public class FileSystemFileSystem : IFileSystem
    {
        public IFolder LocalStorage => new FileSystemFolder(PersonalFolder());

        /// <summary>
        /// PCLStorage gives null here on Android and iOS, which have no roaming storage; this stub
        /// hands back the local folder instead, so roaming writes land in the Personal folder.
        /// </summary>
        public IFolder RoamingStorage => LocalStorage;

        /// <summary>The file at the path, or null when there is none.</summary>
        public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            // Every operation in this stub runs synchronously on the caller's thread and returns
            // an already finished task, whereas PCLStorage first moves off the calling thread
            // before it touches the disk.
            cancellationToken.ThrowIfCancellationRequested();
            IFile file = File.Exists(path) ? new FileSystemFile(path) : null;
            return Task.FromResult(file);
        }

        /// <summary>The folder at the path, or null when there is none.</summary>
        public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            IFolder folder = Directory.Exists(path) ? new FileSystemFolder(path) : null;
            return Task.FromResult(folder);
        }

        /// <summary>The Personal folder; where it does not exist (Linux without ~/Documents), ~/Documents is created.</summary>
        private static string PersonalFolder()
        {
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (string.IsNullOrEmpty(personal))
            {
                personal = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");
                Directory.CreateDirectory(personal);
            }
            return personal;
        }
    }

    public class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        }

        public string Name { get; }
        public string Path { get; }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // PCLStorage throws when this folder no longer exists; the stub quietly creates it
            // instead, here and in CreateFolderAsync.
            Directory.CreateDirectory(Path);
            var name = desiredName;
            var full = System.IO.Path.Combine(Path, name);
            if (File.Exists(full))
            {
                switch (option)
                {
                    case CreationCollisionOption.OpenIfExists:
                        return Task.FromResult<IFile>(new FileSystemFile(full));
                    case CreationCollisionOption.FailIfExists:
                        throw new IOException("File already exists: " + full);
                    case CreationCollisionOption.GenerateUniqueName:
                        name = UniqueName.Next(Path, desiredName);
                        full = System.IO.Path.Combine(Path, name);
                        break;
                }
            }
            // ReplaceExisting (and a new name) leave an empty file.
            using (File.Create(full))
            {
            }
            return Task.FromResult<IFile>(new FileSystemFile(full));
        }

        /// <summary>The file in this folder; FileNotFoundException when there is none.</summary>
        public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var full = System.IO.Path.Combine(Path, name);
            if (!File.Exists(full))
                throw new FileNotFoundException("File does not exist: " + full, full);
            return Task.FromResult<IFile>(new FileSystemFile(full));
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Directory.CreateDirectory(Path);
            var full = System.IO.Path.Combine(Path, desiredName);
            if (Directory.Exists(full))
            {
                switch (option)
                {
                    case CreationCollisionOption.FailIfExists:
                        throw new IOException("Folder already exists: " + full);
                    case CreationCollisionOption.ReplaceExisting:
                        Directory.Delete(full, true);
                        break;
                    case CreationCollisionOption.GenerateUniqueName:
                        full = System.IO.Path.Combine(Path, UniqueName.Next(Path, desiredName));
                        break;
                }
            }
            Directory.CreateDirectory(full);
            return Task.FromResult<IFolder>(new FileSystemFolder(full));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var full = System.IO.Path.Combine(Path, name);
            if (File.Exists(full)) return Task.FromResult(ExistenceCheckResult.FileExists);
            if (Directory.Exists(full)) return Task.FromResult(ExistenceCheckResult.FolderExists);
            return Task.FromResult(ExistenceCheckResult.NotFound);
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!Directory.Exists(Path))
                throw new DirectoryNotFoundException("Folder does not exist: " + Path);
            // PCLStorage refuses to delete its root storage folders and throws an IOException;
            // this stub deletes any folder with all its contents, LocalStorage included.
            Directory.Delete(Path, true);
            return Task.CompletedTask;
        }
    }

    public class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(path);
        }

        public string Name { get; private set; }
        public string Path { get; private set; }

        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // For ReadAndWrite, PCLStorage opens only an existing file and throws when it is
            // missing; this stub's OpenOrCreate makes an empty file instead.
            Stream stream = fileAccess == FileAccess.Read
                ? new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read)
                : new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, FileShare.None);
            return Task.FromResult(stream);
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!File.Exists(Path))
                throw new FileNotFoundException("File does not exist: " + Path, Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }

        public Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (newPath == null) throw new ArgumentNullException(nameof(newPath));
            var target = newPath;
            if (File.Exists(target) && !string.Equals(System.IO.Path.GetFullPath(target), System.IO.Path.GetFullPath(Path), StringComparison.Ordinal))
            {
                switch (collisionOption)
                {
                    case NameCollisionOption.FailIfExists:
                        throw new IOException("File already exists: " + target);
                    case NameCollisionOption.GenerateUniqueName:
                        var folder = System.IO.Path.GetDirectoryName(target);
                        target = System.IO.Path.Combine(folder, UniqueName.Next(folder, System.IO.Path.GetFileName(target)));
                        break;
                }
            }
            var directory = System.IO.Path.GetDirectoryName(target);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            if (!string.Equals(System.IO.Path.GetFullPath(target), System.IO.Path.GetFullPath(Path), StringComparison.Ordinal))
                File.Move(Path, target, collisionOption == NameCollisionOption.ReplaceExisting);
            Path = target;
            Name = System.IO.Path.GetFileName(target);
            return Task.CompletedTask;
        }
    }
}
