/*
 * Describes one loadable content module as it appears in XML: attributes and elements fill its
 * properties, and the Plugins list holds typed plugin entries. Folder locations are excluded from
 * XML and are left for the loading code to set. Name is kept as a StaticString and travels through
 * XML only by way of a string proxy property.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime.Plugins;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Runtime
{
    [Diagnostics.Tag("Runtime")]
    public class RuntimeModule : IDatatableElement
    {
        /// <summary>
        /// Backing store for Tags; it stays null until Tags is first read.
        /// </summary>
        private Tags tags;

        public RuntimeModule()
        {
        }

        [XmlElement("Author")]
        public string[] Authors { get; set; }

        [XmlElement()]
        public string Description { get; set; }

        [XmlIgnore()]
        public string DirectoryName { get; set; }

        [XmlElement()]
        public string Homepage { get; set; }

        [XmlIgnore()]
        public StaticString Name { get; private set; }

        /// <summary>
        /// Each element name under Plugins picks the concrete plugin class to create, so a new
        /// plugin kind needs its own XmlArrayItem line here.
        /// </summary>
        [XmlArray("Plugins")]
        [XmlArrayItem(ElementName = "RuntimeRegistryPlugin", Type = typeof(RuntimeRegistryPlugin))]
        [XmlArrayItem(ElementName = "LocalizationPlugin", Type = typeof(LocalizationPlugin))]
        [XmlArrayItem(ElementName = "DatabasePlugin", Type = typeof(DatabasePlugin))]
        public RuntimePlugin[] Plugins { get; set; }

        [XmlElement()]
        public string ReleaseNotes { get; set; }

        [XmlIgnore()]
        public DirectoryInfo ResourcesFolder { get; set; }

        [XmlElement()]
        public Tags Tags
        {
            get
            {
                // Created on demand so readers never get null, even when the XML had no Tags
                // element or null was assigned through the setter.
                if (this.tags == null)
                {
                    this.tags = new Tags();
                }
                return this.tags;
            }
            set
            {
                this.tags = value;
            }
        }

        [XmlElement(Type = typeof(string), ElementName = "Thumbnail")]
        public string[] Thumbnails { get; set; }

        [XmlElement()]
        public string Title { get; set; }

        [XmlAttribute()]
        public RuntimeModuleType Type { get; set; }

        [XmlElement()]
        public Cyrotor.Unity.Framework.Version Version { get; set; }

        /// <summary>
        /// Carries Name through the XML Name attribute as a plain string, converting to and from
        /// StaticString, because Name itself is ignored by the serializer.
        /// </summary>
        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get
            {
                return this.Name.ToString();
            }
            set
            {
                this.Name = (StaticString)value;
            }
        }
    }
}
