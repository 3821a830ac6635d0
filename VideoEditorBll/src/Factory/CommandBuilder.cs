/*
 * Wraps movie commands in a JsonModelBase whose Action list holds one JsonActionBase per command
 * and its content, then serializes the model with ToJSON. Single commands go through BuildCore,
 * which callers can also use to get the model before serialization.
 */
using System.Collections.Generic;
using System.Text;
using VideoEditor.Bll.Common;
using VideoEditor.Model;

namespace VideoEditor.Bll.Factory
{
    public static class CommandBuilder
    {
        public static string BuildCommand(MovieCommand cmd, object content = null)
        {
            return BuildCore(cmd, content).ToJSON();
        }

        /// <summary>
        /// A null list gives an empty string and an empty list gives a model with no actions.
        /// Actions keep the order of the list.
        /// </summary>
        public static string BuildMultActionCommand(List<IAction> cmd_Content)
        {
            //[{'action', 1,'content':{}}, {{'action', 2,'content':{}}]
            if (cmd_Content == null)
                return string.Empty;
            JsonModelBase jdata = new JsonModelBase();
            foreach (var item in cmd_Content)
            {
                var content = item.Content;
                if (content == null)
                {
                    // Null content becomes an empty object, so every action carries a content
                    // value.
                    content = new object();
                }
                JsonActionBase action = new JsonActionBase(item.Command, content);
                jdata.Action.Add(action);
            }
            return jdata.ToJSON();
        }

        public static IJsonObject BuildCore(MovieCommand cmd, object content = null)
        {
            if (content == null)
            {
                content = new object();//判断content是否为空,为空赋为object
            }
            //[{'action', 1,'content'},....]
            JsonModelBase jdata = new JsonModelBase();
            JsonActionBase action = new JsonActionBase(cmd, content);
            //[{'action': 1,'content':}]
            jdata.Action.Add(action);
            return jdata;

        }

        private static string ToStringByEncoding(Encoding sourceEncoding, Encoding targetEncoding, string sourceString)
        {
            return sourceString;
        }
    }
}
