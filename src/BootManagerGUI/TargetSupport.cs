using System;
using System.IO;

namespace BootManagerGUI
{
    // The targets the program supports, read from TargetDevices.xml beside the program
    internal class TargetSupport
    {
        private TargetDevice[] m_targets;

        public TargetSupport()
        {
            TargetSupportXML xml = new TargetSupportXML(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TargetDevices.xml"));
            // Creates an empty file only when there is none, so no target is supported then
            xml.CreateXMLFile();
            m_targets = xml.GetTargets();
            if (m_targets == null)
            {
                m_targets = new TargetDevice[0];
            }
        }

        public bool IsTargetSupported(byte id)
        {
            return GetTargetFromID(id) != null;
        }

        // Returns null for an ID that is not supported
        public TargetDevice GetTargetFromID(byte id)
        {
            foreach (TargetDevice dev in m_targets)
            {
                if (dev.ID == id)
                {
                    return dev;
                }
            }
            return null;
        }
    }
}
