/*
 * Builds a dictionary from error key to message out of every error element under languageService
 * workspaces, and records the root element's type attribute. Any key that appears twice is
 * rejected.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class ErrorCodeConfig
    {
        #region 内部变量和属性
        private string _type;
        private Dictionary<string, string> _errors;

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public Dictionary<string, string> Errors
        {
            get { return _errors; }
            set { _errors = value; }
        }

        #endregion

        #region 构造函数

        public ErrorCodeConfig(XmlDocument configXml)
        {
            _errors = new Dictionary<string, string>();
            XmlNodeList processNodes = configXml.SelectNodes("//languageService/workspaces/workspace/errors/error");
            // The root element must carry a type attribute, or reading Value throws before any
            // error is loaded.
            _type = configXml.DocumentElement.Attributes["type"].Value;

            foreach (XmlNode processNode in processNodes)
            {
                ErrorCode error = new ErrorCode(processNode);
                // A repeated area+module+code key aborts the whole load with an exception naming
                // the key, rather than keeping one of the entries.
                if (_errors.ContainsKey(error.ToErrorCode()))
                {
                    throw new Exception("重复的键：" + error.ToErrorCode());
                }
                _errors.Add(error.ToErrorCode(), error.Msg);
            }
        }
        #endregion

    }
}
