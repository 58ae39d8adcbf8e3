/*
 * Loads the volume SMS templates: each volume node under volumeService/volumes becomes a
 * SysSMSTemplate keyed by its Code.
 */
using Luck.Garvetra.Data;
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data.SMS
{
	public class VolumeSmsTemplareConfig
	{
		private Dictionary<string, SysSMSTemplate> _templates;
		public Dictionary<string, SysSMSTemplate> Templates
		{
			get { return this._templates; }
			set { this._templates = value; }
		}
		public VolumeSmsTemplareConfig(XmlDocument configXml)
		{
			this._templates = new Dictionary<string, SysSMSTemplate>();
			XmlNodeList xmlNodeList = configXml.SelectNodes("//volumeService/volumes/volume");
			foreach (XmlNode item in xmlNodeList)
			{
				SysSMSTemplate sMSTemplate = new SysSMSTemplate(item);
				// On a repeated Code the first template in document order wins and later ones are
				// dropped.
				if (!this._templates.ContainsKey(sMSTemplate.Code))
				{
					this._templates.Add(sMSTemplate.Code, sMSTemplate);
				}
			}
		}
	}
}
