/*
 * Reads and creates the XML file of supported target devices. GetTargets builds one TargetDevice
 * from each child of the first TargetDevices element, and CreateXMLFile writes an empty list only
 * when no file exists yet.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace BootManagerGUI
{
	// This class handles the XML file that is used to store all the target specfic
	// data
	public class TargetSupportXML
	{
		private string m_xmlfile;

		public TargetSupportXML(string file)
		{
			m_xmlfile = file;
		}

		public TargetDevice[] GetTargets()
		{
			try
			{
				// A missing file gives null, while a file with no valid entries gives an empty
				// array.
				if (!XmlFileExists()){
					return null;
				}
				ArrayList list = new ArrayList();

				// open xml file
				XmlDocument doc = new XmlDocument();
				doc.Load(m_xmlfile);

				// Get all targets
				XmlNodeList devices = doc.GetElementsByTagName("TargetDevices").Item(0).ChildNodes;				
				// With no TargetDevices element, Item(0) is null and the outer catch returns null.
				foreach(XmlNode node in devices)
				{
					try
					{
						// Name comes from the element text, and the attributes must parse. A
						// TargetID of 300 overflows a byte, so that entry is skipped.
						TargetDevice dev = new TargetDevice(node.InnerText,
							Byte.Parse(node.Attributes["TargetID"].InnerText),
							UInt32.Parse(node.Attributes["FlashStart"].InnerText),
							UInt32.Parse(node.Attributes["FlashSize"].InnerText),
							Int32.Parse(node.Attributes["BlockSize"].InnerText));
						list.Add(dev);
					}
					catch
					{
						// skip this one it wont parse properly
					}
				}
				return (TargetDevice[])list.ToArray(typeof(TargetDevice));
			}
			catch
			{
				return null;
			}
		}

		public bool XmlFileExists()
		{
			try
			{
				FileInfo info = new FileInfo(m_xmlfile);
				return info.Exists;
			}
			catch
			{
				return false;
			}
		}

		public bool CreateXMLFile()
		{
			try
			{
				// An existing file is never overwritten, so false means either that it exists or
				// that writing failed.
				if (XmlFileExists()){
					return false;
				}
				
				XmlTextWriter writer = new XmlTextWriter(m_xmlfile, System.Text.Encoding.ASCII);
				
				writer.Formatting = Formatting.Indented;
				writer.WriteComment("This file contains the target devices supported by TargetDevices");
				
				// A start tag followed at once by an end tag writes an empty element, which
				// GetTargets reads as zero targets.
				writer.WriteStartElement("TargetDevices");
				writer.WriteEndElement();
				
				writer.Flush();
				writer.Close();
				
				return true;
			}
			catch
			{
				return false;
			}
		}

	}
}
