/*
 * Loads the official-account menu icons from XML: each icon node under wechaticon/icons becomes a
 * WechatIconModel, collected into IconList in document order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Luck.Garvetra.Data
{
	/// <summary>
	/// 公众号菜单
	/// </summary>
	public class WechatIconConfig
	{
		private List<WechatIconModel> _icon;
		public List<WechatIconModel> IconList
		{
			get { return this._icon; }
			set { this._icon = value; }
		}

		public WechatIconConfig(XmlDocument configXml)
		{
			this._icon = new List<WechatIconModel>();
			XmlNodeList xmlNodeList = configXml.SelectNodes("//wechaticon/icons/icon");
			foreach (XmlNode item in xmlNodeList)
			{
				var menu = new WechatIconModel(item);
				// Deduplicates by code with a linear scan of the list built so far, so the first
				// icon with a given code is kept and later ones are skipped.
				if (!IconList.Any(p => p.code == menu.code))
				{
					IconList.Add(menu);
				}
			}
			
		}
	}

	public class WechatIconModel
	{
		private string _code { get; set; }
		private string _value { get; set; }
		private int _isenable { get; set; }
		/// <summary>
		/// 小图标
		/// </summary>
		public string code
		{
			set { _code = value; }
			get { return _code; }
		}
		public string value
		{
			set { _value = value; }
			get { return _value; }
		}
        public int isEnable
        {
            set { _isenable = value; }
            get { return _isenable; }
        }

		public WechatIconModel()
        { }

		public WechatIconModel(XmlNode processNode)
	   : this()
		{
			if (processNode != null)
			{
				this.code = processNode.Attributes["code"].Value;
				this.value = processNode.Attributes["value"].Value;
				// isEnable must be an integer string or int.Parse throws, and a missing code,
				// value or isEnable attribute throws NullReferenceException.
				this.isEnable = int.Parse(processNode.Attributes["isEnable"].Value);
			}
		}
	}
}
