/*
 * Describes one sort key: which document value to sort on, its direction, and an optional field
 * formatter that is applied to the value first. Setting SortType decides whether a SortTypeField
 * companion exists, and that companion carries the extraction field name. The key is saved to and
 * loaded from XML as a Field element. For clipboard export and import it can snapshot its
 * formatter (StoreItems), register that snapshot globally on paste (UpdateFromStored), and drop it
 * (UnStoreItems). While a snapshot exists, it takes precedence over the formatter looked up by id.
 */
using CEActValidation.Settings.FieldFormatters;

using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CEActValidation.Settings;

using System;
using System.Collections.Generic;
using System.Xml;

namespace CEActSort.Settings
{
    [Serializable]
    public class SortField : IItemsCopyPaste
    {
        /// <summary>
        /// The backing field already defaults to FileName, so the setter sees no change and
        /// SortTypeObject stays null.
        /// </summary>
        public SortField()
        {
            this.SortType = Settings.SortTypes.FileName;
        }

        public SortDirections SortDirection { get; set; }

        public string Pattern { get; set; }

       

        private SortTypes sortType;
        /// <summary>
        /// Only an actual change rebuilds SortTypeObject. Switching to ExtractionField creates a
        /// new, empty SortTypeField and discards any earlier field name, while the other three
        /// types clear it. A value outside the four members, such as an unknown integer read from
        /// XML, throws.
        /// </summary>
        public SortTypes SortType
        {
            get
            {
                return sortType;
            }
            set
            {
                if (sortType != value)
                {
                    this.sortType = value;

                    if (sortType == SortTypes.FileName || sortType == SortTypes.DocumentType || sortType == SortTypes.Origin)
                    {
                        this.SortTypeObject = null;
                    }
                    else if (sortType == SortTypes.ExtractionField)
                    {
                        this.SortTypeObject = new SortTypeField();
                    }
                    else
                    {
                        throw new Exception("Unknown sort type: " + sortType.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// If the sort type is set to extraction field, this contains the object required extra parameters are stored for. 
        /// Eg. if the value for SortType is SortTypes.Origin, null will be returned for this property
        /// If SortType is SortTypes.Extraction, an object of type SortTypeField will be returned for this property, which holds
        /// the extra parameters (exactionField) required for executing.
        /// </summary>
        public ActivityProcessType SortTypeObject { get; set; }

        private Guid formatterId;
        /// <summary>
        /// The setter ignores Guid.Empty, so this property cannot clear the id; assigning null to
        /// Formatter is what resets it.
        /// </summary>
        public Guid FormatterId
        {
            get
            {
                return formatterId;

            }
            set
            {
                if (!value.Equals(default(Guid)))
                {
                    formatterId = value;
                }
            }
        }

        /// <summary>
        /// Resolved again on every read through FieldFormattersCollection, unless a stored snapshot
        /// exists; an empty id gives null.
        /// </summary>
        public FieldFormatterBase Formatter
        {
            get
            {
                //if there's a stored validator defined, return that.
                //this object will only exist if there was an import process, in which case we
                //want to use those validators, as they will be uploaded after the import is complete.
                if (StoredFieldFormatter != null)
                    return StoredFieldFormatter;
                else if (formatterId.Equals(default))
                    return null;
                else
                    return FieldFormattersCollection.GetItem(formatterId);
            }
            // Null writes the backing field directly and bypasses the FormatterId guard, so the id
            // becomes empty.
            set
            {
                if (value == null)
                    formatterId = default(Guid);
                else
                    formatterId = value.Id;
            }
        }

        /// <summary>
        /// Pattern is written as text, SortDirection and SortType as integers, and FormatterId as a
        /// Guid string. The companion element is appended only when SortType created one.
        /// </summary>
        public virtual XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xeMain = xml.CreateElement("Field");
            XmlElement xeSetting = xml.CreateElement("Pattern");            
            xeSetting.InnerText = Pattern;
            xeMain.AppendChild(xeSetting);

            xeSetting = xml.CreateElement("SortDirection");
            xeSetting.InnerText = ((int)SortDirection).ToString();
            xeMain.AppendChild(xeSetting);

            xeSetting = xml.CreateElement("SortType");
            xeSetting.InnerText = ((int)SortType).ToString();
            xeMain.AppendChild(xeSetting);            

            xeSetting = xml.CreateElement("FormatterId");
            xeSetting.InnerText = FormatterId.ToString();
            xeMain.AppendChild(xeSetting);

            if (SortTypeObject != null)
            {
                xeMain.AppendChild(SortTypeObject.SaveToXml(xml));
            }

            return xeMain;
        }

        /// <summary>
        /// SortType must be set before the ActivityProcessType node is read, because its setter
        /// creates the SortTypeObject that receives those values. For non-extraction types the node
        /// is ignored. Returns this so callers can add the result directly.
        /// </summary>
        public virtual SortField LoadFromXml(XmlNode xnMain, bool optional)
        {
            Pattern = SettingsLoader.LoadString(xnMain,"Pattern", optional);
            FormatterId = SettingsLoader.LoadGuid(xnMain, "FormatterId", optional);            
            this.SortType = (SortTypes)SettingsLoader.LoadInteger(xnMain, "SortType", optional);
            SortDirection = (SortDirections)SettingsLoader.LoadInteger(xnMain, "SortDirection", optional);

            XmlNode sortObject = xnMain.SelectSingleNode("ActivityProcessType");
            if(sortObject != null)
            {
                SortTypeObject?.LoadFromXml(sortObject, optional);
            }

            return this;
        }

        #region Import / export - clipboard

        /// <summary>
        /// Set only between StoreItems and UnStoreItems; while it is set, Formatter returns it
        /// instead of looking up the id.
        /// </summary>
        internal FieldFormatterBase StoredFieldFormatter { get; set; }

        /// <summary>
        /// Copies the currently resolved formatter into StoredFieldFormatter and lets it store its
        /// own dependencies, so an export carries the formatter itself rather than only its id.
        /// </summary>
        public void StoreItems()
        {
            if (Formatter != null)
            {
                StoredFieldFormatter = Formatter;
                StoredFieldFormatter.StoreItems();
            }
        }

        /// <summary>
        /// The snapshot first releases its own stored items; after it is dropped, Formatter
        /// resolves by id again.
        /// </summary>
        public void UnStoreItems()
        {
            if (StoredFieldFormatter != null)
            {
                StoredFieldFormatter.UnStoreItems();
                this.StoredFieldFormatter = null;
            }
        }
        
        /// <summary>
        /// Update the ID's of our contained validators from the stored validators
        /// </summary>
        public void UpdateFromStored(RulePasteLogic logic)
        {
            // RenameIfExists and DuplicateIfExists register the snapshot globally and point
            // FormatterId at its resulting Id. ReplaceIfExists replaces the global entry and
            // leaves FormatterId as it is. Without a snapshot nothing happens.
            if (StoredFieldFormatter != null)
            {
                //Replace settings according to logic.
                switch (logic)
                {
                    case RulePasteLogic.RenameIfExists:
                        FieldFormattersCollection.AddItemGlobal(StoredFieldFormatter, false);
                        this.FormatterId = this.StoredFieldFormatter.Id;
                        break;
                    case RulePasteLogic.DuplicateIfExists:
                        FieldFormattersCollection.AddItemGlobal(StoredFieldFormatter, true);
                        this.FormatterId = this.StoredFieldFormatter.Id;
                        break;
                    case RulePasteLogic.ReplaceIfExists:
                        FieldFormattersCollection.ReplaceItemGlobal(StoredFieldFormatter);
                        break;
                }

                StoredFieldFormatter.UpdateFromStored(logic);
            }
        }
        #endregion

        /// <summary>
        /// Flags only an extraction-field sort with no field name set; parentIds is passed into the
        /// result unchanged.
        /// </summary>
        public List<ValidateResult> Validate(List<Guid> parentIds)
        {
            List<ValidateResult> result = new List<ValidateResult>();

            if(this.SortType == SortTypes.ExtractionField && string.IsNullOrWhiteSpace((SortTypeObject as SortTypeField).ExtractionFieldName))
            {
                result.Add(new ValidateResult("Sorting type is extractionfield but no field selected", ValidateResult.Weights.Medium, ValidateResult.ObjectTypes.SortField, parentIds));
            }

            return result;
        }
    }    
}
