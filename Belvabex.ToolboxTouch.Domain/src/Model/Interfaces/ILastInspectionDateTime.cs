/*
 * Last inspection time, kept both as a nullable DateTime and as separate text.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces
{
    public interface ILastInspectionDateTime
    {
        DateTime? LastInspectionDateTime { get; set; }
        string LastInspectionDateTimeText { get; set; }
    }
}
