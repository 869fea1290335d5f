/*
 * Pairs a file stream with its name and a privacy flag.
 */
using System.IO;

namespace SOLVATIA.Common.Dto
{
    public class BlobFileDto
    {
        public Stream File { get; set; }

        public string Name { get; set; }

        public bool IsPrivate { get; set; }
    }
}
