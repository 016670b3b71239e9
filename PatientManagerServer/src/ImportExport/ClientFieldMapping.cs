using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class ClientFieldMapping
{
    private ClientFieldMappingConverters[] itemsField;

    [System.Xml.Serialization.XmlElementAttribute("Converters", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public ClientFieldMappingConverters[] Items
    {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class ClientFieldMappingConverters
{
    private ClientFieldMappingConvertersConverter[] converterField;

    [System.Xml.Serialization.XmlElementAttribute("Converter", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public ClientFieldMappingConvertersConverter[] Converter
    {
        get {
            return this.converterField;
        }
        set {
            this.converterField = value;
        }
    }
}


[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class ClientFieldMappingConvertersConverter
{
    private ClientFieldMappingConvertersConverterField[] fieldField;

    private string lCIDField;

    private string sourceField;

    [System.Xml.Serialization.XmlElementAttribute("Field", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public ClientFieldMappingConvertersConverterField[] Field
    {
        get {
            return this.fieldField;
        }
        set {
            this.fieldField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string LCID
    {
        get {
            return this.lCIDField;
        }
        set {
            this.lCIDField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Source
    {
        get {
            return this.sourceField;
        }
        set {
            this.sourceField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class ClientFieldMappingConvertersConverterField
{
    private string sourceField;

    private string source2Field;

    private string destinationField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Source
    {
        get {
            return this.sourceField;
        }
        set {
            this.sourceField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Source2
    {
        get {
            return this.source2Field;
        }
        set {
            this.source2Field = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Destination
    {
        get {
            return this.destinationField;
        }
        set {
            this.destinationField = value;
        }
    }
}

namespace PatientManagerServer.ImportExport 
{
    public class ClientFields
    {
        private ClientFieldMappingConvertersConverterField[] m_DefaultStrings = null;
        private ClientFieldMappingConvertersConverter[] m_Converters = null;
        

        public ClientFields()
        {
            LoadMapFile();
        }

        private void LoadMapFile()
        {
            String modName = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            ClientFieldMapping xmldata;
            using (StreamReader xmlFile = new StreamReader(Path.Combine(modName,"ClientFieldMapper.xml")))
            {
                XmlSerializer xmlworker = new XmlSerializer(typeof(ClientFieldMapping));
                xmldata = (ClientFieldMapping)xmlworker.Deserialize(xmlFile);
            }
            ClientFieldMappingConverters[] tmp = xmldata.Items;
            m_Converters = tmp[0].Converter;
            foreach (ClientFieldMappingConvertersConverter conv in m_Converters)
            {
                if (Convert.ToInt32(conv.LCID) == 0)
                {
                    m_DefaultStrings = conv.Field;
                    break;
                }
            }
        }
        public ClientFieldMappingConvertersConverterField[] GetStrings(int LCID)
        {
            ClientFieldMappingConvertersConverterField[] wantedStrings = null;
            foreach (ClientFieldMappingConvertersConverter conv in m_Converters)
            {
                if (Convert.ToInt32(conv.LCID) == LCID)
                {
                    wantedStrings = conv.Field;
                    break;
                }
            }
            if (wantedStrings == null)
            {
                wantedStrings = m_DefaultStrings;
            }
            return wantedStrings;
        }
    }
}
