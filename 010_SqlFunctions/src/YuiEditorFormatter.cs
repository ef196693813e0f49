/*
 * Builds the HTML, CSS and script for a YUI rich text editor from positional string arguments, and
 * separately loads assemblies and resolves type names through a per-instance ConnectorRegistry.
 * EvaluateArguments escapes each argument for the context it is placed in, using four private
 * helpers, then picks one of two toolbar literals and returns the resource links followed by the
 * markup. AssemblyTypeLoader fills its registry in the constructor when it is given a directory,
 * then serves LoadAssembly and FindType. Both consult the registry before loading anything and
 * register what they load. Failures go to an optional ErrorLogger.
 */
namespace SqlFunctions
{
    using System;
    using System.IO;

    /// <summary>
    /// Formatter whose descriptor and output are plain strings; it keeps no state between calls, so
    /// one instance can serve any number of EvaluateArguments calls.
    /// </summary>
    internal class YuiEditorFormatter : IPathResolver
    {
        /// <summary>
        /// Returns a fixed descriptor naming the eight positional inputs in the same order
        /// EvaluateArguments reads them from values, each with a description and a default.
        /// </summary>
        public string GetFormatterInfo()
        {
            return "<mirorel:info title='[rss:attr | yuirte([id][, type][, content][, integer_height][, integer_width][, editor][, title][, imgpath])]' desc='Creates a Rich Text Editor (RTE) UI element.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name=id desc='The optional unique Id for the RTE element. Default is &apos;editor&apos;.' default='editor'/><input name=type desc='The optional type of RTE to create. Specify either simple or advanced.' default=''/><input name=content desc='The optional starting content to be rendered inside the RTE.' default=''/><input name=height desc='The optional height of the RTE. Default is 300.' default='300'/><input name=width desc='The optional width of the RTE. Default is 600.' default='600'/><input name=editor desc='The optional boolean value specifying whether the RTE should have a code view.' default=''/><input name=title desc='The optional title of the RTE.' default=''/><input name='imgpath' desc='The optional image path of the RTE. Default is &apos;.&apos;.' default='.'/><output desc='YUI splitbutton element.'/></mirorel:info>";
        }

        /// <summary>
        /// Reads values by position only: id, type, content, height, width, code view flag, title,
        /// image path. Any index beyond the array's length keeps the local default. The result is
        /// the header links followed by one style block, a textarea wrapped in a skin div, and a
        /// script that builds and renders the editor.
        /// </summary>
        public string EvaluateArguments(string[] parameters, string[] values)
        {
            string headers = "";
            // Defaults used when an argument is absent; height and width carry their own px unit,
            // which a caller-supplied value replaces entirely.
            string id = "editor";
            string type = "simple";
            string content = "";
            string height = "300px";
            string width = "600px";
            string codeView = "true";
            string title = "";
            string editorName = "";
            string imagePath = ".";
            // Each optional argument is taken only when its index exists and StringUtil.Xh returns
            // false for it; otherwise the default above stays.
            if ((values.Length > 0) && !StringUtil.Xh(values[0]))
            {
                // The id is reduced to letters, digits, '_' and '$' because it is spliced into CSS
                // class names, HTML attributes and JavaScript names and strings. For example,
                // "my-editor 1" becomes "myeditor1", and an input made only of other characters
                // yields an empty id.
                id = IdentifierText(values[0]);
            }
            // The "js" prefix keeps the global variable name starting with letters even when the
            // filtered id starts with a digit; the default id "editor" gives "jseditor".
            editorName = "js" + id;
            if ((values.Length > 1) && !StringUtil.Xh(values[1]))
            {
                // Taken without escaping because type is only compared, case-insensitively,
                // against "advanced" and "simple" and is never written into the output.
                type = values[1];
            }
            if ((values.Length > 2) && !StringUtil.Xh(values[2]))
            {
                // Escaped as HTML because it is placed between textarea tags; text such as
                // "</textarea>" then cannot end the element, and the browser decodes the entities
                // so the field's value reads back as the original text.
                content = HtmlText(values[2]);
            }
            if ((values.Length > 3) && !StringUtil.Xh(values[3]))
            {
                // Height and width end up inside single-quoted JavaScript strings in the editor
                // config, hence the script-string escaping; "400" is passed on as "400" with no
                // unit added.
                height = ScriptStringText(values[3]);
            }
            if ((values.Length > 4) && !StringUtil.Xh(values[4]))
            {
                width = ScriptStringText(values[4]);
            }
            if ((values.Length > 5) && !StringUtil.Xh(values[5]))
            {
                // Taken without escaping because it is only compared with "true",
                // case-insensitively, when deciding whether to add the code view button.
                codeView = values[5];
            }
            if ((values.Length > 6) && !StringUtil.Xh(values[6]))
            {
                // The title is escaped once and then written into the titlebar string of both
                // toolbar literals.
                title = ScriptStringText(values[6]);
            }
            // Unlike the other arguments, the image path is used whenever index 7 exists, with no
            // StringUtil.Xh test, so an empty eighth value makes the icon URL "/html_editor.gif".
            if (values.Length > 7)
            {
                // The path lands unquoted inside a CSS url( ), so characters outside the allowed
                // set are turned into CSS hex escapes.
                imagePath = CssUrlText(values[7]);
            }
            // headers collects the result of ResourceLinks.T for the style sheet list and then for
            // the script list; it is placed ahead of the markup in the returned string.
            headers = headers + ResourceLinks.T("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css,/build/fonts/fonts-min.css,/build/container/assets/skins/sam/container.css,/build/editor/assets/skins/sam/editor.css", "css");
            headers = headers + ResourceLinks.T("/build/yahoo-dom-event/yahoo-dom-event.js,/build/element/element-min.js,/build/container/container-min.js,/build/menu/menu-min.js,/build/button/button-min.js,/build/editor/editor-min.js", "javascript");
            // Object literal body for the simple toolbar, emitted between "toolbar: {" and its
            // closing brace. Both toolbars are always built, but only one is written out.
            SqlTextBuilder simpleToolbar = new SqlTextBuilder();
            simpleToolbar.Ym("collapse: true,\r\n");
            simpleToolbar.Ym("titlebar: '" + title + "',\r\n");
            simpleToolbar.Ym("draggable: false,\r\n");
            simpleToolbar.Ym("buttons: [\r\n");
            simpleToolbar.Ym("    { group: 'fontstyle', label: 'Font Name and Size',\r\n");
            simpleToolbar.Ym("        buttons: [\r\n");
            simpleToolbar.Ym("            { type: 'select', label: 'Arial', value: 'fontname', disabled: true,\r\n");
            simpleToolbar.Ym("                menu: [\r\n");
            simpleToolbar.Ym("                    { text: 'Arial', checked: true },\r\n");
            simpleToolbar.Ym("                    { text: 'Arial Black' },\r\n");
            simpleToolbar.Ym("                    { text: 'Comic Sans MS' },\r\n");
            simpleToolbar.Ym("                    { text: 'Courier New' },\r\n");
            simpleToolbar.Ym("                    { text: 'Lucida Console' },\r\n");
            simpleToolbar.Ym("                    { text: 'Tahoma' },\r\n");
            simpleToolbar.Ym("                    { text: 'Times New Roman' },\r\n");
            simpleToolbar.Ym("                    { text: 'Trebuchet MS' },\r\n");
            simpleToolbar.Ym("                    { text: 'Verdana' }\r\n");
            simpleToolbar.Ym("                ]\r\n");
            simpleToolbar.Ym("            },\r\n");
            // Spin control for font size limited to 9 through 75, with 13 as its label.
            simpleToolbar.Ym("            { type: 'spin', label: '13', value: 'fontsize', range: [ 9, 75 ], disabled: true }\r\n");
            simpleToolbar.Ym("        ]\r\n");
            simpleToolbar.Ym("    },\r\n");
            simpleToolbar.Ym("    { type: 'separator' },\r\n");
            simpleToolbar.Ym("    { group: 'textstyle', label: 'Font Style',\r\n");
            simpleToolbar.Ym("        buttons: [\r\n");
            simpleToolbar.Ym("            { type: 'push', label: 'Bold CTRL + SHIFT + B', value: 'bold' },\r\n");
            simpleToolbar.Ym("            { type: 'push', label: 'Italic CTRL + SHIFT + I', value: 'italic' },\r\n");
            simpleToolbar.Ym("            { type: 'push', label: 'Underline CTRL + SHIFT + U', value: 'underline' },\r\n");
            simpleToolbar.Ym("            { type: 'separator' },\r\n");
            simpleToolbar.Ym("            { type: 'color', label: 'Font Color', value: 'forecolor', disabled: true },\r\n");
            simpleToolbar.Ym("            { type: 'color', label: 'Background Color', value: 'backcolor', disabled: true }\r\n");
            simpleToolbar.Ym("        ]\r\n");
            simpleToolbar.Ym("    },\r\n");
            simpleToolbar.Ym("    { type: 'separator' },\r\n");
            simpleToolbar.Ym("    { group: 'indentlist', label: 'Lists',\r\n");
            simpleToolbar.Ym("        buttons: [\r\n");
            simpleToolbar.Ym("            { type: 'push', label: 'Create an Unordered List', value: 'insertunorderedlist' },\r\n");
            simpleToolbar.Ym("            { type: 'push', label: 'Create an Ordered List', value: 'insertorderedlist' }\r\n");
            simpleToolbar.Ym("        ]\r\n");
            simpleToolbar.Ym("    },\r\n");
            simpleToolbar.Ym("    { type: 'separator' },\r\n");
            // The group must be named 'insertitem', as in the advanced toolbar, because the
            // toolbarLoaded handler adds the code view button to the group of that name.
            simpleToolbar.Ym("    { group: 'insertitem', label: 'Insert Item',\r\n");
            simpleToolbar.Ym("        buttons: [\r\n");
            simpleToolbar.Ym("            { type: 'push', label: 'HTML Link CTRL + SHIFT + L', value: 'createlink', disabled: true },\r\n");
            simpleToolbar.Ym("            { type: 'push', label: 'Insert Image', value: 'insertimage' }\r\n");
            simpleToolbar.Ym("        ]\r\n");
            simpleToolbar.Ym("    }\r\n");
            simpleToolbar.Ym("]\r\n");
            // Advanced toolbar: the same font groups as the simple one, plus subscript,
            // superscript, remove formatting, hidden elements, alignment, paragraph style and
            // indent or outdent, with buttonType set to 'advanced'.
            SqlTextBuilder advancedToolbar = new SqlTextBuilder();
            advancedToolbar.Ym("collapse: true,\r\n");
            advancedToolbar.Ym("titlebar: '" + title + "',\r\n");
            advancedToolbar.Ym("draggable: false,\r\n");
            advancedToolbar.Ym("buttonType: 'advanced',\r\n");
            advancedToolbar.Ym("buttons: [\r\n");
            advancedToolbar.Ym("    { group: 'fontstyle', label: 'Font Name and Size',\r\n");
            advancedToolbar.Ym("        buttons: [\r\n");
            advancedToolbar.Ym("            { type: 'select', label: 'Arial', value: 'fontname', disabled: true,\r\n");
            advancedToolbar.Ym("                menu: [\r\n");
            advancedToolbar.Ym("                    { text: 'Arial', checked: true },\r\n");
            advancedToolbar.Ym("                    { text: 'Arial Black' },\r\n");
            advancedToolbar.Ym("                    { text: 'Comic Sans MS' },\r\n");
            advancedToolbar.Ym("                    { text: 'Courier New' },\r\n");
            advancedToolbar.Ym("                    { text: 'Lucida Console' },\r\n");
            advancedToolbar.Ym("                    { text: 'Tahoma' },\r\n");
            advancedToolbar.Ym("                    { text: 'Times New Roman' },\r\n");
            advancedToolbar.Ym("                    { text: 'Trebuchet MS' },\r\n");
            advancedToolbar.Ym("                    { text: 'Verdana' }\r\n");
            advancedToolbar.Ym("                ]\r\n");
            advancedToolbar.Ym("            },\r\n");
            advancedToolbar.Ym("            { type: 'spin', label: '13', value: 'fontsize', range: [ 9, 75 ], disabled: true }\r\n");
            advancedToolbar.Ym("        ]\r\n");
            advancedToolbar.Ym("    },\r\n");
            advancedToolbar.Ym("    { type: 'separator' },\r\n");
            advancedToolbar.Ym("    { group: 'textstyle', label: 'Font Style',\r\n");
            advancedToolbar.Ym("        buttons: [\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Bold CTRL + SHIFT + B', value: 'bold' },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Italic CTRL + SHIFT + I', value: 'italic' },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Underline CTRL + SHIFT + U', value: 'underline' },\r\n");
            advancedToolbar.Ym("            { type: 'separator' },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Subscript', value: 'subscript', disabled: true },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Superscript', value: 'superscript', disabled: true },\r\n");
            advancedToolbar.Ym("            { type: 'separator' },\r\n");
            advancedToolbar.Ym("            { type: 'color', label: 'Font Color', value: 'forecolor', disabled: true },\r\n");
            advancedToolbar.Ym("            { type: 'color', label: 'Background Color', value: 'backcolor', disabled: true },\r\n");
            advancedToolbar.Ym("            { type: 'separator' },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Remove Formatting', value: 'removeformat', disabled: true },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Show/Hide Hidden Elements', value: 'hiddenelements' }\r\n");
            advancedToolbar.Ym("        ]\r\n");
            advancedToolbar.Ym("    },\r\n");
            advancedToolbar.Ym("    { type: 'separator' },\r\n");
            advancedToolbar.Ym("    { group: 'alignment', label: 'Alignment',\r\n");
            advancedToolbar.Ym("        buttons: [\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Align Left CTRL + SHIFT + [', value: 'justifyleft' },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Align Center CTRL + SHIFT + |', value: 'justifycenter' },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Align Right CTRL + SHIFT + ]', value: 'justifyright' },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Justify', value: 'justifyfull' }\r\n");
            advancedToolbar.Ym("        ]\r\n");
            advancedToolbar.Ym("    },\r\n");
            advancedToolbar.Ym("    { type: 'separator' },\r\n");
            advancedToolbar.Ym("    { group: 'parastyle', label: 'Paragraph Style',\r\n");
            advancedToolbar.Ym("        buttons: [\r\n");
            advancedToolbar.Ym("        { type: 'select', label: 'Normal', value: 'heading', disabled: true,\r\n");
            advancedToolbar.Ym("            menu: [\r\n");
            advancedToolbar.Ym("                { text: 'Normal', value: 'none', checked: true },\r\n");
            advancedToolbar.Ym("                { text: 'Header 1', value: 'h1' },\r\n");
            advancedToolbar.Ym("                { text: 'Header 2', value: 'h2' },\r\n");
            advancedToolbar.Ym("                { text: 'Header 3', value: 'h3' },\r\n");
            advancedToolbar.Ym("                { text: 'Header 4', value: 'h4' },\r\n");
            advancedToolbar.Ym("                { text: 'Header 5', value: 'h5' },\r\n");
            advancedToolbar.Ym("                { text: 'Header 6', value: 'h6' }\r\n");
            advancedToolbar.Ym("            ]\r\n");
            advancedToolbar.Ym("        }\r\n");
            advancedToolbar.Ym("        ]\r\n");
            advancedToolbar.Ym("    },\r\n");
            advancedToolbar.Ym("    { type: 'separator' },\r\n");
            advancedToolbar.Ym("    { group: 'indentlist', label: 'Indent',\r\n");
            advancedToolbar.Ym("        buttons: [\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Indent', value: 'indent', disabled: true },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Outdent', value: 'outdent', disabled: true },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Create an Unordered List', value: 'insertunorderedlist' },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Create an Ordered List', value: 'insertorderedlist' }\r\n");
            advancedToolbar.Ym("        ]\r\n");
            advancedToolbar.Ym("    },\r\n");
            advancedToolbar.Ym("    { type: 'separator' },\r\n");
            advancedToolbar.Ym("    { group: 'insertitem', label: 'Insert Item',\r\n");
            advancedToolbar.Ym("        buttons: [\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'HTML Link CTRL + SHIFT + L', value: 'createlink', disabled: true },\r\n");
            advancedToolbar.Ym("            { type: 'push', label: 'Insert Image', value: 'insertimage' }\r\n");
            advancedToolbar.Ym("        ]\r\n");
            advancedToolbar.Ym("    }\r\n");
            advancedToolbar.Ym("]\r\n");
            // Icon URL built by plain concatenation; with the default path "." it is
            // "./html_editor.gif".
            string imageName = imagePath + "/html_editor.gif";
            SqlTextBuilder markup = new SqlTextBuilder();
            markup.Ym("<style type='text/css'>\r\n");
            // The selector suffix id + "code" must match the value given to codeConfig below, so
            // the icon reaches the code view button; with id "editor" the suffix is "editorcode".
            markup.Ym(".yui-skin-sam .yui-toolbar-container .yui-toolbar-" + id + "code span.yui-toolbar-icon {\r\n");
            markup.Ym("    background-image: url( " + imageName + " );\r\n");
            markup.Ym("    background-position: 0 1px;\r\n");
            markup.Ym("    left: 5px;\r\n");
            markup.Ym("}\r\n");
            markup.Ym(".yui-skin-sam .yui-toolbar-container .yui-button-" + id + "code-selected span.yui-toolbar-icon {\r\n");
            markup.Ym("    background-image: url( " + imageName + " );\r\n");
            markup.Ym("    background-position: 0 1px;\r\n");
            markup.Ym("    left: 5px;\r\n");
            markup.Ym("}\r\n");
            // The id + "-hidden" class moves an element off screen while it stays in the document.
            // The script toggles it between the iframe and the textarea to switch views.
            markup.Ym("." + id + "-hidden {\r\n");
            markup.Ym("        visibility: hidden;\r\n");
            markup.Ym("        top: -9999px;\r\n");
            markup.Ym("        left: -9999px;\r\n");
            markup.Ym("        position: absolute;\r\n");
            markup.Ym("    }\r\n");
            // This textarea rule has no id or skin scope, so it applies to every textarea on the
            // page that includes this output.
            markup.Ym("textarea {\r\n");
            markup.Ym("        border: 0;\r\n");
            markup.Ym("        margin: 0;\r\n");
            markup.Ym("        padding: 0;\r\n");
            markup.Ym("    }\r\n");
            markup.Ym("</style>\r\n");
            markup.Ym("<div class='yui-skin-sam'>\r\n");
            // id and name both get the filtered id, so the textarea's value is submitted with a
            // form under that name.
            markup.Ym("<textarea id='" + id + "' name='" + id + "' rows='20' cols='75'>\r\n");
            markup.Ym(content + "\r\n");
            markup.Ym("</textarea>\r\n");
            markup.Ym("</div>\r\n");
            markup.Ym("<script>\r\n");
            // Declared at the top level of the script, outside the function that follows, so other
            // page script can reach the editor through this global name once it is assigned.
            markup.Ym("var " + editorName + " = '';\r\n");
            markup.Ym("(function() {\r\n");
            markup.Ym("    var Dom = YAHOO.util.Dom,\r\n");
            markup.Ym("        Event = YAHOO.util.Event;\r\n");
            // Per-editor flag for the code toggle: 'off' means the rich view is showing and 'on'
            // means the raw HTML textarea is showing.
            markup.Ym("var " + id + "state = 'off';\r\n");
            markup.Ym("    var " + editorName + "Config = {\r\n");
            markup.Ym("        height: '" + height + "',\r\n");
            markup.Ym("        width: '" + width + "',\r\n");
            markup.Ym("        animate: true,\r\n");
            markup.Ym("        dompath: true,\r\n");
            markup.Ym("        focusAtStart: true,\r\n");
            markup.Ym("        autoHeight: true,\r\n");
            markup.Ym("toolbar: {\r\n");
            // Only "advanced", in any letter case, selects the advanced toolbar; every other
            // value, including an unknown one, gets the simple toolbar.
            if (type.ToLower().Equals("advanced"))
            {
                markup.Ym(advancedToolbar);
            }
            else
            {
                markup.Ym(simpleToolbar);
            }
            markup.Ym("}\r\n");
            markup.Ym("};\r\n");
            // The constructor is chosen separately: only "simple" gives SimpleEditor, while
            // "advanced" or any other value gives the full Editor. An unknown type therefore pairs
            // the full Editor with the simple toolbar.
            if (type.ToLower().Equals("simple"))
            {
                markup.Ym(editorName + " = new YAHOO.widget.SimpleEditor('" + id + "'," + editorName + "Config);\r\n");
            }
            else
            {
                markup.Ym(editorName + " = new YAHOO.widget.Editor('" + id + "', " + editorName + "Config);\r\n");
            }
            // Set after construction and before render() further down, so the default toolbar uses
            // advanced buttons whichever editor class was built.
            markup.Ym(editorName + "._defaultToolbar.buttonType = 'advanced';\r\n");
            // Everything up to the closing line runs when the toolbar has loaded; editorName with
            // true as the last two arguments makes the handler run with the editor as this.
            markup.Ym(editorName + ".on('toolbarLoaded', function() {\r\n");
            markup.Ym("    var codeConfig = {\r\n");
            // The button value id + "code" also names the click event (id + "codeClick") and the
            // CSS selectors, so all three must change together.
            markup.Ym("        type: 'push', label: 'Edit HTML Code', value: '" + id + "code'\r\n");
            markup.Ym("    };\r\n");
            // Only the button is conditional; the click, cleanHTML and afterRender handlers below
            // are registered whatever the flag says.
            if (codeView.ToLower().Equals("true"))
            {
                markup.Ym("this.toolbar.addButtonToGroup(codeConfig, 'insertitem');\r\n");
            }
            // Toggles views. Going to source ('off' to 'on'), cleanHTML fires the handler that
            // copies the HTML into the textarea; then the iframe is hidden, and the toolbar is
            // disabled except the code button. Going back, the textarea text is loaded into the
            // editor and design mode is turned on again outside IE.
            markup.Ym("this.toolbar.on('" + id + "codeClick', function() {\r\n");
            markup.Ym("            var ta = this.get('element'),\r\n");
            markup.Ym("                iframe = this.get('iframe').get('element');\r\n");
            markup.Ym("            if (" + id + "state == 'on') {\r\n");
            markup.Ym("                " + id + "state = 'off';\r\n");
            markup.Ym("                this.toolbar.set('disabled', false);\r\n");
            markup.Ym("                this.setEditorHTML(ta.value);\r\n");
            markup.Ym("                if (!this.browser.ie) {\r\n");
            markup.Ym("                    this._setDesignMode('on');\r\n");
            markup.Ym("                }\r\n");
            markup.Ym("                Dom.removeClass(iframe, '" + id + "-hidden');\r\n");
            markup.Ym("                Dom.addClass(ta, '" + id + "-hidden');\r\n");
            markup.Ym("                this.show();\r\n");
            markup.Ym("                this._focusWindow();\r\n");
            markup.Ym("            } else {\r\n");
            markup.Ym("                " + id + "state = 'on';\r\n");
            markup.Ym("                this.cleanHTML();\r\n");
            markup.Ym("                Dom.addClass(iframe, '" + id + "-hidden');\r\n");
            markup.Ym("                Dom.removeClass(ta, '" + id + "-hidden');\r\n");
            markup.Ym("                this.toolbar.set('disabled', true);\r\n");
            markup.Ym("                this.toolbar.getButtonByValue('" + id + "code').set('disabled', false);\r\n");
            markup.Ym("                this.toolbar.selectButton('" + id + "code');\r\n");
            markup.Ym("                this.dompath.innerHTML = 'Editing HTML Code';\r\n");
            markup.Ym("                this.hide();\r\n");
            markup.Ym("            }\r\n");
            // Returning false from the click handler ends handling of the click there.
            markup.Ym("            return false;\r\n");
            markup.Ym("        }, this, true);\r\n");
            // Writes the cleaned HTML into the original textarea, which is how the source view
            // gets the current editor content before it is shown.
            markup.Ym("        this.on('cleanHTML', function(ev) {\r\n");
            markup.Ym("            this.get('element').value = ev.html;\r\n");
            markup.Ym("        }, this, true);\r\n");
            // After rendering, the textarea is moved into the editor wrapper. Its inline sizing
            // and positioning are cleared, and it is hidden with the id-hidden class, so it starts
            // out hidden and shows only in source mode.
            markup.Ym("        this.on('afterRender', function() {\r\n");
            markup.Ym("            var wrapper = this.get('editor_wrapper');\r\n");
            markup.Ym("            wrapper.appendChild(this.get('element'));\r\n");
            markup.Ym("            this.setStyle('width', '100%');\r\n");
            markup.Ym("            this.setStyle('height', '100%');\r\n");
            markup.Ym("            this.setStyle('visibility', '');\r\n");
            markup.Ym("            this.setStyle('top', '');\r\n");
            markup.Ym("            this.setStyle('left', '');\r\n");
            markup.Ym("            this.setStyle('position', '');\r\n");
            markup.Ym("            this.addClass('" + id + "-hidden');\r\n");
            markup.Ym("        }, this, true);\r\n");
            markup.Ym("    }, " + editorName + ", true);\r\n");
            // render is called last, after the toolbarLoaded listener is attached, so the listener
            // is in place when the toolbar is built.
            markup.Ym("   " + editorName + ".render();\r\n");
            markup.Ym("})();\r\n");
            markup.Ym("</script>\r\n");
            return (headers + markup.ToString());
        }

        /// <summary>
        /// Keeps only letters, digits, '_' and '$'. char.IsLetterOrDigit also accepts non-ASCII
        /// letters such as 'é'. A null input gives an empty string.
        /// </summary>
        private static string IdentifierText(string value)
        {
            if (value == null)
            {
                return "";
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || (c == '_') || (c == '$'))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Copies allowed URL characters as they are and writes every other character as a CSS hex
        /// escape ended by a space. For example, a space becomes "\20 " and '(' becomes "\28 ", so
        /// neither can end the url( ) value. A null input gives an empty string.
        /// </summary>
        private static string CssUrlText(string value)
        {
            if (value == null)
            {
                return "";
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || ("/._-:~?=&%#+,;@".IndexOf(c) >= 0))
                {
                    sb.Append(c);
                }
                else
                {
                    // The trailing space marks where the hex digits end, so a following character
                    // that is itself a hex digit is not read as part of the escape.
                    sb.Append('\\').Append(((int)c).ToString("x")).Append(' ');
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns null as an empty string.
        /// </summary>
        private static string HtmlText(string value)
        {
            if (value == null)
            {
                return "";
            }
            // '&' is replaced first so the entities added by the later replacements are not
            // escaped again; for example, "a<b" becomes "a&lt;b", while an existing "&lt;" becomes
            // "&amp;lt;".
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        /// <summary>
        /// Makes text safe inside a single- or double-quoted JavaScript string in an inline script
        /// block. A null input gives an empty string.
        /// </summary>
        private static string ScriptStringText(string value)
        {
            if (value == null)
            {
                return "";
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                    case '\'':
                    case '"':
                    case '<':
                    case '>':
                    case '&':
                    case '\r':
                    case '\n':
                    case '\u2028':
                    case '\u2029':
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}


namespace SqlFunctions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Finds and loads assemblies and registers the types they expose in its own ConnectorRegistry.
    /// Every load path goes through RegisterAssembly, which hands the assembly to the registry.
    /// </summary>
    internal sealed class AssemblyTypeLoader : IPathNode
    {
        /// <summary>
        /// Owned by this instance and created with the same logger; LoadAssembly and FindType check
        /// it before loading anything.
        /// </summary>
        private ConnectorRegistry registry;
        /// <summary>
        /// May be null; every use below checks it first, and failures then go unreported.
        /// </summary>
        private ErrorLogger logger;

        /// <summary>
        /// Registration happens during construction: an empty or null path registers nothing. A
        /// path to a missing directory makes Directory.GetFiles throw out of the constructor.
        /// </summary>
        public AssemblyTypeLoader(string path, ErrorLogger errorLogger)
        {
            this.logger = errorLogger;
            this.registry = new ConnectorRegistry(errorLogger);
            this.LoadDirectory(path);
        }

        /// <summary>
        /// Tries, in order: loading the string as an existing file, parsing it as an assembly
        /// display name, then loading it by partial name. If the registry already knows the
        /// resulting name, that entry is returned; otherwise the assembly is loaded if needed and
        /// registered. On failure the first recorded exception is logged and null is returned.
        /// </summary>
        public IPathNode LoadAssembly(string assemblyString)
        {
            if (string.IsNullOrEmpty(assemblyString))
            {
                return null;
            }
            Assembly assembly = null;
            AssemblyName asemblyMetaData = null;
            Exception exception = null;
            // A file path wins over name parsing, so an existing file with that name is loaded
            // directly with LoadFile.
            if (File.Exists(assemblyString))
            {
                try
                {
                    assembly = Assembly.LoadFile(assemblyString);
                    asemblyMetaData = assembly.GetName();
                }
                catch (Exception fileException)
                {
                    // The first failure is kept; later failures are stored only while exception is
                    // still null.
                    exception = fileException;
                }
            }
            if (asemblyMetaData == null)
            {
                try
                {
                    asemblyMetaData = new AssemblyName(assemblyString);
                }
                catch
                {
                    try
                    {
                        // LoadWithPartialName returns null when nothing matches, and the GetName
                        // call then throws into the same catch, leaving asemblyMetaData null.
                        assembly = Assembly.LoadWithPartialName(assemblyString);
                        asemblyMetaData = assembly.GetName();
                    }
                    catch (Exception partialNameException)
                    {
                        if (exception == null)
                        {
                            exception = partialNameException;
                        }
                    }
                }
            }
            try
            {
                if (asemblyMetaData != null)
                {
                    // Looked up by name first, so a repeated call with the same assembly returns
                    // the existing entry instead of registering it twice.
                    IPathNode Helper = this.registry.FindLoaded(asemblyMetaData);
                    if (Helper == null)
                    {
                        if (assembly == null)
                        {
                            // Needed only when name parsing succeeded without loading anything.
                            assembly = Assembly.Load(asemblyMetaData);
                        }
                        Helper = this.RegisterAssembly(assembly);
                    }
                    return Helper;
                }
            }
            catch (Exception loadException)
            {
                if (exception == null)
                {
                    exception = loadException;
                }
            }
            // Reached only after a failure; a successful lookup or registration has already
            // returned.
            if (this.logger != null)
            {
                this.logger.LogException("Assembly " + assemblyString + " could not be located.", exception);
            }
            return null;
        }

        /// <summary>
        /// Returns null at once when the kind's FeatureFlags.o check is false: kind 1 checks o(2),
        /// kinds 2, 3 and 4 check o(3), and kind 5 checks o(4). Other kinds skip the checks.
        /// Otherwise the registry is asked first, and failing that the name is resolved with
        /// Type.GetType.
        /// </summary>
        public TypeTarget FindType(string typeName, int kind)
        {
            if (((kind == 1) && !FeatureFlags.o(2)) || (((kind == 2) || (kind == 4) || (kind == 3)) && !FeatureFlags.o(3)))
            {
                return null;
            }
            if ((kind == 5) && !FeatureFlags.o(4))
            {
                return null;
            }
            TypeTarget target = this.registry.Find(typeName, kind);
            if (target == null)
            {
                try
                {
                    // Type.GetType is called with throwOnError false and ignoreCase true, so a
                    // name matching only in letter case still resolves and an unknown name gives
                    // null.
                    Type type = System.Type.GetType(typeName, false, true);
                    if (type != null)
                    {
                        target = new TypeTarget();
                        target.TargetType = type;
                        // The type's assembly is registered so later lookups can find it in the
                        // registry; the node returned here is not used.
                        this.RegisterAssembly(target.TargetType.Assembly);
                    }
                }
                catch (TypeLoadException)
                {
                }
            }
            return target;
        }

        /// <summary>
        /// Runs the three registration steps in a fixed order, each calling RegisterAssembly for
        /// every assembly it supplies.
        /// </summary>
        public void RegisterDefaultAssemblies()
        {
            this.RegisterBuiltInAssemblies(new AssemblyHandler(this.RegisterAssembly));
            this.LoadSearchPathAssemblies(new AssemblyHandler(this.RegisterAssembly));
            this.RegisterExtensionAssemblies(new AssemblyHandler(this.RegisterAssembly));
        }

        /// <summary>
        /// Default registration runs only when a non-empty path is given. Then every .dll and every
        /// .exe in that directory is loaded; subdirectories are not searched.
        /// </summary>
        public void LoadDirectory(string path)
        {
            if ((path != null) && (path.Length != 0))
            {
                this.RegisterDefaultAssemblies();
                this.LoadFiles(Directory.GetFiles(path, "*.dll"), new AssemblyHandler(this.RegisterAssembly));
                this.LoadFiles(Directory.GetFiles(path, "*.exe"), new AssemblyHandler(this.RegisterAssembly));
            }
        }

        /// <summary>
        /// Each file is loaded with LoadFrom and passed to the handler; a failure is logged per
        /// file and the loop carries on with the next one. Because RegisterAssembly logs before
        /// rethrowing, a registration failure is logged twice.
        /// </summary>
        private void LoadFiles(IList<string> files, AssemblyHandler handler)
        {
            foreach (string str in files)
            {
                try
                {
                    Assembly arg = Assembly.LoadFrom(str);
                    handler(arg);
                }
                catch (Exception exception)
                {
                    if ((this.logger != null) && (str != null))
                    {
                        this.logger.LogException("Assembly " + str + " could not be loaded.", exception);
                    }
                }
            }
        }

        /// <summary>
        /// Loads .dll and .exe files from each entry of the domain's relative search path. Nothing
        /// happens when that path is null.
        /// </summary>
        private void LoadSearchPathAssemblies(AssemblyHandler handler)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string relativeSearchPath = AppDomain.CurrentDomain.RelativeSearchPath;
            if (relativeSearchPath != null)
            {
                // Entries are ';'-separated, and a relative entry is joined to the base directory;
                // with base directory app/ and entry bin, the folder searched is app/bin.
                char[] separators = new char[] { ';' };
                string[] strArray = relativeSearchPath.Split(separators);
                int index = 0;
                while (index < strArray.Length)
                {
                    string path = strArray[index];
                    string str = path;
                    if (!Path.IsPathRooted(path))
                    {
                        str = Path.Combine(baseDirectory, path);
                    }
                    try
                    {
                        this.LoadFiles(Directory.GetFiles(str, "*.dll"), handler);
                        this.LoadFiles(Directory.GetFiles(str, "*.exe"), handler);
                    }
                    catch (Exception exception)
                    {
                        // An unreadable or missing folder is logged and the loop moves on to the
                        // next entry.
                        if (this.logger != null)
                        {
                            this.logger.LogException("Error in loading types from the bin folder.", exception);
                        }
                    }
                    index++;
                }
            }
        }

        private void RegisterExtensionAssemblies(AssemblyHandler handler)
        {
        }

        private void RegisterBuiltInAssemblies(AssemblyHandler handler)
        {
        }

        /// <summary>
        /// Hands the assembly to the registry and returns its node. Any exception is logged
        /// together with the assembly's full name and then thrown again, so callers must handle it.
        /// </summary>
        private IPathNode RegisterAssembly(Assembly assembly)
        {
            try
            {
                return this.registry.LoadConnectors(assembly);
            }
            catch (Exception exception)
            {
                if ((this.logger != null) && (assembly != null))
                {
                    this.logger.LogException("Types from the assembly " + assembly.FullName + " could not be discovered.", exception);
                }
                throw exception;
            }
        }

        /// <summary>
        /// Callback shape used by the loading steps, so each step can pass what it loads on without
        /// knowing how it is registered; every caller shown passes RegisterAssembly.
        /// </summary>
        private delegate IPathNode AssemblyHandler(Assembly assembly);
    }
}
