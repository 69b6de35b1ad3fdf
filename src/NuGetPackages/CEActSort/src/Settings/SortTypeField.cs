/*
 * Settings object for extraction-field sorting: it keeps the base XML handling and adds a check
 * that a field name is set.
 */
using CECommon.Interfaces;
using CECommon.Settings;
using System;
using System.Collections.Generic;
using System.Xml;

namespace CEActSort.Settings
{
    [Serializable]
    public class SortTypeField : ActivityProcessTypeField
    {
        public SortTypeField()
        {
            
        }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            return base.SaveToXml(xml);
        }

        /// <summary>
        /// Returns itself, so the object already held by SortField is loaded in place.
        /// </summary>
        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            return this;
        }

        /// <summary>
        /// Reports one result when ExtractionFieldName is null, empty or whitespace; otherwise the
        /// list is empty.
        /// </summary>
        public override List<ValidateResult> Validate()
        {
            var result = new List<ValidateResult>();

            if(string.IsNullOrWhiteSpace(ExtractionFieldName))
            {
                result.Add(new ValidateResult("Extractionfield has no valid field set"));
            }

            return result;
        }
    }

    
}
