using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Outcome of saving one record, locally or on the server: the stored Id (and the local
    /// OriginalId it replaced), an error flag with code, type and messages, and the audit fields
    /// the server set.
    /// </summary>
    public class Result
    {
        public Result()
        {
            Errors = new ResultErrors();
        }

        public int Id { get; set; }

        public int OriginalId { get; set; }

        public bool HasError { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorType { get; set; }

        public ResultErrors Errors { get; set; }

        public string Category { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime LastUpdatedDateTime { get; set; }
    }

    /// <summary>
    /// The error messages of a Result.
    /// </summary>
    public class ResultErrors
    {
        public ResultErrors()
        {
            Errors = new List<string>();
        }

        public List<string> Errors { get; set; }
    }
}
