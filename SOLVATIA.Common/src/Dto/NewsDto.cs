using SOLVATIA.Common.Enums;
using System;

namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// News item with its category, content, publish time, image and read data. Category uses an
    /// enum without a converter attribute, so Newtonsoft writes it as a number by default.
    /// </summary>
    public class NewsDto
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public NewsCategoryType Category { get; set; }

        public string Content { get; set; }

        public string Location { get; set; }

        public DateTimeOffset? PublishOn { get; set; }

        public string FirstImageUrl { get; set; }

        public string ContactId { get; set; }

        /// <summary>
        /// Counts reads, while IsRead is a per-item flag.
        /// </summary>
        public int ReadCount { get; set; }

        public bool IsRead { get; set; }
    }
}
