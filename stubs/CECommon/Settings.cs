// Stand-in for the maker's package CECommon, which no registry serves: only what CEActSort calls.
using CECommon.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace CECommon.Settings
{
    /// <summary>
    /// What to do with a pasted item when the same item exists already.
    /// </summary>
    public enum RulePasteLogic
    {
        RenameIfExists,
        DuplicateIfExists,
        ReplaceIfExists
    };

    /// <summary>
    /// The settings of an activity.
    /// </summary>
    [Serializable]
    public abstract class SettingsProfile : ISettingsObject, IItemsCopyPaste
    {
        public abstract XmlElement SaveToXml(XmlDocument xml);

        public abstract ISettingsObject LoadFromXml(XmlNode xnMain, bool optional);

        public abstract List<ValidateResult> Validate();

        public abstract void StoreItems();

        public abstract void UnStoreItems();

        public abstract void UpdateFromStored(RulePasteLogic logic);

        /// <summary>
        /// Save the settings that all profiles share; this stand-in's profile has none, so the element is returned as it is.
        /// </summary>
        protected XmlElement SaveBaseToXml(XmlDocument xml, XmlElement xeMain)
        {
            return xeMain;
        }

        /// <summary>
        /// Load the settings that all profiles share; this stand-in's profile has none.
        /// </summary>
        protected void LoadBaseToXml(XmlNode xnMain)
        {
        }

        /// <summary>
        /// Whether the shared settings use the formatter; this stand-in's profile uses none.
        /// </summary>
        public virtual bool HasFormatterId(Guid id)
        {
            return false;
        }

        public virtual void ReplaceFormatterId(Guid oldId, Guid newId)
        {
        }
    }

    /// <summary>
    /// Reads the settings saved as child elements of a node.
    /// </summary>
    public static class SettingsLoader
    {
        /// <summary>
        /// Text of the named child element; null when it is missing and optional.
        /// </summary>
        public static string LoadString(XmlNode xnMain, string name, bool optional)
        {
            XmlNode xn = xnMain.SelectSingleNode(name);
            if (xn == null && !optional)
            {
                throw new Exception("Setting '" + name + "' is missing");
            }

            return xn?.InnerText;
        }

        public static Guid LoadGuid(XmlNode xnMain, string name, bool optional)
        {
            string value = LoadString(xnMain, name, optional);
            return value == null ? default(Guid) : Guid.Parse(value);
        }

        public static int LoadInteger(XmlNode xnMain, string name, bool optional)
        {
            string value = LoadString(xnMain, name, optional);
            return value == null ? default(int) : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool LoadBoolean(XmlNode xnMain, string name, bool optional)
        {
            string value = LoadString(xnMain, name, optional);
            return value == null ? default(bool) : bool.Parse(value);
        }
    }

    /// <summary>
    /// A finding of the validation of settings.
    /// </summary>
    public class ValidateResult
    {
        public enum Weights
        {
            Medium
        };

        public enum ObjectTypes
        {
            SortField
        };

        public ValidateResult(string message)
        {
            this.Message = message;
        }

        public ValidateResult(string message, Weights weight, ObjectTypes objectType, List<Guid> parentIds)
        {
            this.Message = message;
            this.Weight = weight;
            this.ObjectType = objectType;
            this.ParentIds = parentIds;
        }

        public string Message { get; }

        public Weights Weight { get; }

        public ObjectTypes ObjectType { get; }

        public List<Guid> ParentIds { get; }
    }

    /// <summary>
    /// The extra parameters an activity needs for one kind of processing.
    /// </summary>
    [Serializable]
    public abstract class ActivityProcessType
    {
        public abstract XmlElement SaveToXml(XmlDocument xml);

        public abstract ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional);

        public abstract List<ValidateResult> Validate();
    }

    /// <summary>
    /// Processing on an extraction field, named by ExtractionFieldName.
    /// </summary>
    [Serializable]
    public abstract class ActivityProcessTypeField : ActivityProcessType
    {
        public string ExtractionFieldName { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xeMain = xml.CreateElement("ActivityProcessType");
            XmlElement xeSetting = xml.CreateElement("ExtractionFieldName");
            xeSetting.InnerText = this.ExtractionFieldName;
            xeMain.AppendChild(xeSetting);

            return xeMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            this.ExtractionFieldName = SettingsLoader.LoadString(xnMain, "ExtractionFieldName", optional);

            return this;
        }
    }
}
