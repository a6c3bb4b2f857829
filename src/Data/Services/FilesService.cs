/*
 * Returns stored file bytes from table files as a readable stream, using the connection given to
 * the constructor.
 */
using System.IO;

namespace SELMELIN.Data.Services
{
    /// <summary>Stored files (table files) in the FilesDb database.</summary>
    public class FilesService : ServiceBase
    {
        /// <summary>
        /// Uses the two-argument base constructor, since this connection is itself the files
        /// database.
        /// </summary>
        public FilesService(string filesConnString, string provider) : base(filesConnString, provider)
        {
        }

        public Stream GetImage(int file_id)
        {
            var data = Scalar<byte[]>("select file_data from files where file_id = @file_id", new { file_id });
            return data == null ? null : new MemoryStream(data);
        }
    }
}
