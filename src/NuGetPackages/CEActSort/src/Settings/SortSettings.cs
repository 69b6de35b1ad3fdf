/*
 * Holds the whole configuration of a sort activity: an ordered list of SortField keys, where
 * unsorted documents go, and which level of the document tree is sorted. The list order is the key
 * priority, with the first field sorting first. Saving, loading, validation and clipboard store,
 * unstore and paste each loop over the fields and hand off to SortField. Formatter-id queries and
 * replacements combine the base profile's answer with the fields'.
 */
using CECommon;

using CECommon.Interfaces;

using CECommon.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace CEActSort.Settings
{
    [Serializable]
    public class SortSettings : SettingsProfile
    {
        public SortSettings()
        {
            Fields = new List<SortField>();
        }

        public List<SortField> Fields { get; set; }

        public UnsortedLocations UnsortedLocation { get; set; }

        /// <summary>
        /// The tree level whose children are sorted when SortInDirectParent is false. A value of 0
        /// sorts the top-level collection, and Sorter rejects values that are not below the
        /// shallowest current document level.
        /// </summary>
        public int ParentLevel { get; set; }
        /// <summary>
        /// When true, Sorter sorts within each current document's own parent and ignores
        /// ParentLevel.
        /// </summary>
        public bool SortInDirectParent { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            // The root element is named after the full type name. Fields becomes a Fields
            // container with one Field child per key, in list order.
            XmlElement xeMain = xml.CreateElement(this.GetType().FullName);
            xeMain = SaveBaseToXml(xml, xeMain);

            //save fields
            XmlNode xmlFields = xml.CreateElement("Fields");
            xeMain.AppendChild(xmlFields);
            foreach (var sortField in Fields)
            {
                xmlFields.AppendChild(sortField.SaveToXml(xml));
            }

            var xeSetting = xml.CreateElement("UnsortedLocation");
            xeSetting.InnerText = ((int)UnsortedLocation).ToString();
            xeMain.AppendChild(xeSetting);

            xeSetting = xml.CreateElement("ParentLevel");
            xeSetting.InnerText = ParentLevel.ToString();
            xeMain.AppendChild(xeSetting);

            xeSetting = xml.CreateElement("SortInDirectParent");
            xeSetting.InnerText = SortInDirectParent.ToString();
            xeMain.AppendChild(xeSetting);

            return xeMain;
        }

        public override ISettingsObject LoadFromXml(XmlNode xnMain, bool optional)
        {
            // Fields is cleared first, so loading replaces the keys rather than appending; each
            // Field node yields a new SortField in document order.
            LoadBaseToXml(xnMain);

            XmlNodeList xnFields = xnMain.SelectNodes("Fields/Field");
            Fields.Clear();
            foreach (XmlNode xn in xnFields)
            {

                var field = new SortField();
                Fields.Add(field.LoadFromXml(xn, optional));
            }
            this.UnsortedLocation = (UnsortedLocations)SettingsLoader.LoadInteger(xnMain, "UnsortedLocation", optional);
            this.ParentLevel = SettingsLoader.LoadInteger(xnMain, "ParentLevel", optional);
            this.SortInDirectParent = SettingsLoader.LoadBoolean(xnMain, "SortInDirectParent", optional);

            return this;
        }

        public override List<ValidateResult> Validate()
        {
            var result = new List<ValidateResult>();

            foreach(var f in Fields)
            {
                // Collects each key's results; the settings object adds none of its own.
                result.AddRange(f.Validate(null));
            }

            return result;
        }

        public override void UpdateFromStored(RulePasteLogic logic)
        {
            foreach (var sortField in Fields)
            {
                sortField.UpdateFromStored(logic);
            }
        }

        public override void StoreItems()
        {
            foreach (var sortField in Fields)
            {
                sortField.StoreItems();
            }
        }

        public override void UnStoreItems()
        {
            foreach (var sortField in Fields)
            {
                sortField.UnStoreItems();
            }
        }

        public override bool HasFormatterId(Guid id)
        {
            if (base.HasFormatterId(id))
                return true;

            // Also true when any key uses the id, even if the base check finds none.
            return Fields.Any(p => p.FormatterId.Equals(id));
        }

        public override void ReplaceFormatterId(Guid oldId, Guid newId)
        {
            base.ReplaceFormatterId(oldId, newId);

            // Each key using oldId is switched to newId. An empty newId is ignored by the
            // FormatterId setter, so those keys keep oldId.
            foreach (var val in Fields.Where(p => p.FormatterId.Equals(oldId)))
                val.FormatterId = newId;
        }

    }
}
