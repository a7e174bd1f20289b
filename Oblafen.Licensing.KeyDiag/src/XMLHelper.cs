namespace Oblafen.Licensing.KeyDiag
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Xsl;
    using System.Xml.XPath;
	using System.Data;
    using Oblafen.Utilities;

    class XmlHelper
    {
        // Prevent Instances from being created
        private XmlHelper()
        {
        }
        
        /// <summary>
        /// Gets the XmlDocument from the Datagrids. 
        /// </summary>
        /// <param name="containerControl"></param>
        /// <returns></returns>
        public static XmlDocument GenerateXmlDom(Control containerControl)
        {
            
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", null, null);
                xmlDoc.AppendChild(xmlDeclaration);

                //Root Element
                XmlElement root = xmlDoc.CreateElement("LicenseSummary");
                xmlDoc.AppendChild(root);

                ICollection componentCollection = containerControl.Controls;

                // Generate the Xml for each Datagrid
                foreach (Control control in componentCollection)
                {
                    ICollection keyInfoCollection = control.Controls;
                    foreach (Control control2 in keyInfoCollection)
                    {
                        ProcessDataGridObject((DataGrid)control2, xmlDoc);
                    }
                }
				return xmlDoc;
            }
            catch (Exception)
            {
                throw;
            }
        } 
        
        /// <summary>
        /// Transforms the xml to html
        /// </summary>
        /// <param name="xmlDoc">Xml Doc</param>
        /// <param name="fileName">File Name</param>
        public static void TransformToHtml(Stream xslFile, XmlDocument xmlDoc, String fileName)
        {
            if ((xmlDoc == null) || (fileName == null) || (xslFile == null))
            {
                throw new ArgumentNullException();		
            }
			
            try
            {
                // Create a reader for the xml-file
				StreamReader sr = new StreamReader(xslFile);
				XmlTextReader reader = new XmlTextReader(sr);
                reader.XmlResolver = null;

                // Create a root XmlElement
                XmlElement root = xmlDoc.DocumentElement;

                // Create an XPathNavigator for the root XmlElement
                XPathNavigator nav = root.CreateNavigator();

                // Create an XslTransform object and load the stylesheet
                XslTransform xslTrans = new XslTransform();

                xslTrans.Load(reader, null, null);

                // create a XmlTextWriter that writes the output
                using (XmlTextWriter writer = new XmlTextWriter(fileName, null))
                {
                    // Set a formatting property
                    writer.Formatting = Formatting.Indented;

                    // Set identation
                    writer.Indentation = 4;

                    // Transform the nodes
                    xslTrans.Transform(nav, null, writer, null);

                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, KeyDiagException.ErrorFailedToTransformIntoHtml, ex);
            }

        }

        /// <summary>
        /// Note: In Future this serialization to XMl can be entirely transferred to the XPath model
        /// It is however decided to build only the download functionality w/o affecting the UI view.
        /// Update the XmlDoc Object using the DataGrid object
        /// </summary>
        private static void ProcessDataGridObject(DataGrid gridControl, XmlDocument xmlDoc)
        {
            XmlElement ke = null;
            XmlElement header = null;

            try
            {
                DataTable dataTable = (DataTable)gridControl.DataSource;
                if (gridControl.Name == "Options")
                {
                    //Create XMLElements
                    XmlElement opt = xmlDoc.CreateElement("OptionEmptySpace");
                    xmlDoc.DocumentElement.AppendChild(opt);
                    ke = xmlDoc.CreateElement("ProductOptions");
                    header = xmlDoc.CreateElement("OptionHeader");
                }
                else if (gridControl.Name == "OptionGroupName")
                {
                    //Create XMLElements
                    XmlElement opt = xmlDoc.CreateElement("OptionGroupEmptySpace");
                    xmlDoc.DocumentElement.AppendChild(opt);
                    ke = xmlDoc.CreateElement("ProductOptions");
                    header = xmlDoc.CreateElement("OptionGroupHeader");
                }
                else
                {
                    //Create XMLElements
                    XmlElement opt = xmlDoc.CreateElement("EmptySpace");
                    xmlDoc.DocumentElement.AppendChild(opt);
                    ke = xmlDoc.CreateElement("KeyLicense");
                    header = xmlDoc.CreateElement("Header");
                }
				XmlElement caption = xmlDoc.CreateElement("Caption");
				caption.InnerText = gridControl.CaptionText;
				header.AppendChild(caption);
                ke.AppendChild(header);

				int i = 0;
                // Populate the xml with data
                foreach (DataRow row in dataTable.Rows)
                {
					if( (string)row["ItemName"] == "" && (string)row["ItemValue"] == "" )
					{				
						XmlElement blank = xmlDoc.CreateElement("BlankRow");
						ke.AppendChild(blank);
					}
					// Some of the options are in odd/even lines so check which line are we processing
					// in, and then add the data.
					else if (XmlHelper.IsEven(i))
                    {
                        XmlElement evenRow = xmlDoc.CreateElement("EvenRow");
                        XmlElement nodeName = xmlDoc.CreateElement("Name");
                        XmlElement nodeValue = xmlDoc.CreateElement("Value");
                        nodeName.InnerText = (string)row["ItemName"];
                        nodeValue.InnerText = (string)row["ItemValue"];
                        evenRow.AppendChild(nodeName);
                        evenRow.AppendChild(nodeValue);
                        ke.AppendChild(evenRow);
                    }
                    else
                    {
                        XmlElement oddRow = xmlDoc.CreateElement("OddRow");
                        XmlElement nodeName = xmlDoc.CreateElement("Name");
                        XmlElement nodeValue = xmlDoc.CreateElement("Value");

                        nodeName.InnerText = (string)row["ItemName"];
                        nodeValue.InnerText = (string)row["ItemValue"];

                        oddRow.AppendChild(nodeName);
                        oddRow.AppendChild(nodeValue);
                        ke.AppendChild(oddRow);
                    }
                    i++;
                }

                xmlDoc.DocumentElement.AppendChild(ke);
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, KeyDiagException.ErrorFailedToBuildXmlDocumentFromGrid, ex);
            }
        }

        private static bool IsEven(int intValue)
        {
            return ((intValue & 0x01) == 0);
        }
    }
}
