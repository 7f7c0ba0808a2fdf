/*
 * Keeps a small XML settings document in memory under a root element named Config and writes it
 * back to disk. load_config must run first: it sets the file path and loads the document, falling
 * back to an empty Config root when the file is absent or unreadable. Plain settings are child
 * elements named by their key, while per-user settings sit under an element named User followed by
 * the username. Each setter saves the whole document at once, and unload saves once more and drops
 * the document.
 */
using System;
using System.Xml.Linq;
using System.IO;

namespace DaldaNex
{
    public class MyConfig
    {
        public string filename { get; set; }
        private XElement xe;

        public string GetValue(string key)
        {
            string result = null;
            try
            {
                // Returns empty when nothing is loaded, but null when the key is missing or the
                // lookup throws, so callers see two different no-value results.
                if (xe == null) return String.Empty;
                if (xe.Element(key) != null)
                {
                    result = xe.Element(key).Value;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("read root config failed,the reason is:" + ex.Message.ToString());
                result = null;
            }
            return result;
        }

        public bool SetValue(string key, string value)
        {
            try
            {
                // Without a prior load_config, filename is still null, so the Save below throws
                // and the method returns false even though the value was added in memory.
                if (xe == null)
                {
                    xe = new XElement("Config");
                }
                XElement xx = null;
                if (xe.Element(key) != null)
                {
                    xx = xe.Element(key);
                    xx.SetValue(value);
                }
                else
                {
                    xx = new XElement(key, value);
                    xe.Add(xx);
                }
                xe.Save(filename);

            }
            catch (Exception ex)
            {
                Global.Log.Error("save config failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        public string GetSubValue(string username,string key)
        {
            string result = null;
            try
            {
                if (xe == null) return String.Empty;

                // For username abc and key pwd this reads
                // <Config><Userabc><pwd>value</pwd></Userabc></Config>; a missing user or key
                // gives empty, and only an exception gives null.
                if (xe.Element("User" + username) == null)
                {
                    return String.Empty;
                }
                XElement user = xe.Element("User" + username);
                if (user.Element(key) == null)
                {
                    return String.Empty;
                }
                result = user.Element(key).Value;
                
            }
            catch (Exception ex)
            {
                Global.Log.Error("read root config failed,the reason is:" + ex.Message.ToString());
                result = null;
            }
            return result;
        }

        public bool SetSubValue(string username, string key, string value)
        {
            try
            {
                if (xe == null)
                {
                    xe = new XElement("Config");
                }
                XElement user = null;
                XElement subitem = null;

                // Creates the User element on first use, so a single call can add both the user
                // and its key.
                if (xe.Element("User" + username) != null)
                {
                    user = xe.Element("User" + username);
                    if (user.Element(key) != null)
                    {
                        subitem = user.Element(key);
                        subitem.SetValue(value);
                    }
                    else
                    {
                        subitem = new XElement(key, value);
                        user.Add(subitem);
                    }
                }
                else
                {
                    user = new XElement("User" + username);
                    subitem = new XElement(key, value);
                    user.Add(subitem);
                    xe.Add(user);
                }
                
                xe.Save(filename);

            }
            catch (Exception ex)
            {
                Global.Log.Error("save config failed,the reason is:" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        public void load_config(string filepath)
        {
            filename = filepath;
            if (File.Exists(filename))
            {
                try
                {
                    // A malformed file is replaced in memory by an empty Config root, and the next
                    // save overwrites the file with it.
                    xe = XElement.Load(filename, LoadOptions.None);
                }
                catch (Exception)
                {
                    xe = new XElement("Config");
                }
            }
            // If the file does not exist and a document is already loaded, that document is kept
            // and will now be saved to the new path.
            if (xe == null)
            {
                xe = new XElement("Config");
            }
        }

        public void unload()
        {
            if (xe != null)
            {
                xe.Save(filename);
                xe = null;
            }   
        }  
    }
}
