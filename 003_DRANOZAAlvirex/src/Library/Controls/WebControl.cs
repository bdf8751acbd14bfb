using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Library.Controls
{
    /// <summary>
    /// A page element known by its id. Controllers read and write its value, show/hide and enable it
    /// and attach click handlers. While no element is bound (no page loaded, or no browser engine)
    /// the state is kept here, so the same controller code works with or without a document.
    /// </summary>
    public class WebControl
    {
        string _value = "";
        bool _visible = true;
        bool _enabled = true;
        readonly Dictionary<string, string> _style = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WebControl(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public HtmlElement Element { get; private set; }

        /// <summary>Single handler: assigning replaces the previous one.</summary>
        public Action<WebControl> Click { get; set; }

        /// <summary>Multicast handlers (+=), cleared by Reset().</summary>
        public event HtmlElementEventHandler OnClick;

        public void SetElement(HtmlElement element)
        {
            if (Element != null)
                Element.Click -= Element_Click;
            Element = element;
            if (Element != null)
                Element.Click += Element_Click;
        }

        /// <summary>Drops every click handler, so InitializeControls can attach its own again.</summary>
        public WebControl Reset()
        {
            OnClick = null;
            Click = null;
            return this;
        }

        void Element_Click(object sender, HtmlElementEventArgs e)
        {
            if (Click != null)
                Click(this);
            if (OnClick != null)
                OnClick(this, e);
        }

        bool IsCheckable
        {
            get
            {
                if (Element == null) return false;
                var type = (Element.GetAttribute("type") ?? "").ToLowerInvariant();
                return Element.TagName.Equals("INPUT", StringComparison.OrdinalIgnoreCase) && (type == "checkbox" || type == "radio");
            }
        }

        bool IsInput
        {
            get
            {
                if (Element == null) return false;
                var tag = Element.TagName.ToUpperInvariant();
                return tag == "INPUT" || tag == "SELECT" || tag == "TEXTAREA";
            }
        }

        /// <summary>
        /// Checkboxes and radios give "True"/"False" (their checked state), other inputs their value,
        /// any other element its inner HTML.
        /// </summary>
        public string Value
        {
            get
            {
                if (Element == null) return _value;
                if (IsCheckable) return Element.GetAttribute("checked");
                if (IsInput) return Element.GetAttribute("value");
                return Element.InnerHtml;
            }
            set
            {
                _value = value ?? "";
                if (Element == null) return;
                if (IsCheckable) Element.SetAttribute("checked", string.Equals(_value, "true", StringComparison.OrdinalIgnoreCase) ? "True" : "");
                else if (IsInput) Element.SetAttribute("value", _value);
                else Element.InnerHtml = _value;
            }
        }

        public bool ValueAsBool
        {
            get { return string.Equals(Value, "true", StringComparison.OrdinalIgnoreCase); }
            set { Value = value ? "True" : "False"; }
        }

        public bool Visible
        {
            get { return Element == null ? _visible : !string.Equals(GetStyleValue("display"), "none", StringComparison.OrdinalIgnoreCase); }
            set
            {
                _visible = value;
                SetStyleValue("display", value ? "" : "none");
            }
        }

        public bool Enabled
        {
            get { return Element == null ? _enabled : Element.Enabled; }
            set
            {
                _enabled = value;
                if (Element != null) Element.Enabled = value;
            }
        }

        /// <summary>Sets one CSS property of the element's style, keeping the others.</summary>
        public void SetStyleValue(string name, string value)
        {
            if (Element != null)
                ParseStyle(Element.Style);
            if (string.IsNullOrEmpty(value)) _style.Remove(name);
            else _style[name] = value;
            if (Element != null)
            {
                var parts = new List<string>();
                foreach (var kv in _style) parts.Add(kv.Key + ":" + kv.Value);
                Element.Style = string.Join(";", parts.ToArray());
            }
        }

        string GetStyleValue(string name)
        {
            if (Element != null) ParseStyle(Element.Style);
            string v;
            return _style.TryGetValue(name, out v) ? v : "";
        }

        void ParseStyle(string style)
        {
            _style.Clear();
            foreach (var part in (style ?? "").Split(';'))
            {
                var kv = part.Split(new[] { ':' }, 2);
                if (kv.Length == 2 && kv[0].Trim() != "")
                    _style[kv[0].Trim()] = kv[1].Trim();
            }
        }
    }

    /// <summary>A page controller: bound to the page once its document is loaded.</summary>
    public interface IBrowserController : IBrowserComponent
    {
    }

    public class BrowserDialogueContext
    {
        public IBrowserController Controller { get; set; }
        public string Page { get; set; }
    }

    /// <summary>Controllers by the name a page's Component= attribute gives.</summary>
    public class ControllerFactory : IControllerFactory
    {
        readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public void Register<T>(string name) where T : class, IBrowserController
        {
            lock (_types) _types[name] = typeof(T);
        }

        public IBrowserController GetController(string name)
        {
            Type t;
            lock (_types)
            {
                if (!_types.TryGetValue(name ?? "", out t)) t = null;
            }
            if (t != null)
                return (IBrowserController)Activator.CreateInstance(t);
            try
            {
                // Modules may register their controllers in the container under the page name.
                return GlobalContextNet20.Current.Resolve<IBrowserController>(name);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>Controller of a licence page: its licence button opens the licence form of the page's module.</summary>
    public class LicenseManagementControler : BrowserControllerBase
    {
        public const string ID_LICENCE_MANAGEMENT = "ID_LICENCE_MANAGEMENT";

        public override void InitializeControls(WebBrowserControl browser)
        {
            base.InitializeControls(browser);
            browser.GetOrAddControlById(ID_LICENCE_MANAGEMENT).Click = x =>
            {
                if (browser.Module != null)
                    new LicenseManagementForm(browser.Module).ShowDialog();
            };
        }
    }
}

namespace DRANOZA.Alvirex.Library
{
    using System.Reflection;

    /// <summary>Writes the HTML pages embedded in an assembly to disk and tells where they are.</summary>
    public interface IHTMLResourceManager
    {
        bool Extract(Assembly assembly);
        string GetDefaultRootPath(Assembly assembly);
    }

    public class HTMLResourceManager : IHTMLResourceManager
    {
        public const string FOLDER_NAME = "Parnian7";

        public bool Extract(Assembly assembly)
        {
            return Utility.ExtractHTMLResources(assembly, FOLDER_NAME);
        }

        public string GetDefaultRootPath(Assembly assembly)
        {
            // The same root Utility.ExtractHTMLResources writes to.
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + FOLDER_NAME;
            return Utility.CreateResourceDirectory(root, assembly);
        }
    }
}
