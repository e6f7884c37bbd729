/*
 * Per-language name of a custom measurement type, linked by CustomMeasurementTypeId and
 * LanguageCode, with created and last-update audit fields; no primary key is declared.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class CustomMeasurementTypeLanguage
    {
        public int CustomMeasurementTypeId { get; set; }

        public string LanguageCode { get; set; }

        public string Name { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public string LastUpdateBy { get; set; }

        public DateTime LastUpdateDateTime { get; set; }
    }
}
