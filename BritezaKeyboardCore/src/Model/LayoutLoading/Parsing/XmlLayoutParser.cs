/*
 * Turns a keyboard layout XML document, given as a URI, a stream or a loaded XDocument, into
 * Layout entities. Both public Parse overloads load the document and pass it to the static Parse.
 * That method reads the root attributes, the version and the language, then the text, command and
 * prediction key sections in that order, and finally the views that place those keys on a grid.
 * One key list is shared by the three key readers, so an Id may occur only once across all key
 * kinds. Views resolve their references only against the list for the matching kind; content
 * errors mostly surface as XmlException, and load failures as FileNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Briteza.Keyboard.Core.Model.Entities.Layout;
using Briteza.Keyboard.Core.Model.Entities.Layout.Elements;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Prediction;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Text;
using Briteza.Keyboard.Core.Model.Entities.Layout.Views;
using Briteza.Keyboard.Core.Utilities.Extensions;

namespace Briteza.Keyboard.Core.Model.LayoutLoading.Parsing
{
    /// <summary>
    /// Parser for parsing XML-files into local domain entities.
    /// </summary>
    internal class XmlLayoutParser : ILayoutParser
    {
        #region Constants

        /// <summary>
        /// Element names are turned into XName values with no namespace and are compared
        /// case-sensitively, so elements in a default XML namespace or with different casing are
        /// not found.
        /// </summary>
        private const string VersionElementName = "Version";
        private const string VersionNumberElementName = "Number";
        private const string LanguageElementName = "Language";
        private const string LanguageNameElementName = "Name";
        private const string LanguageCodeElementName = "Code";
        private const string TextKeysElementName = "TextKeys";
        private const string TextKeyElementName = "TextKey";
        private const string TextKeyRefElementName = "TextKeyRef";
        private const string CommandKeysElementName = "CommandKeys";
        private const string CommandKeyElementName = "CommandKey";
        private const string CommandKeyRefElementName = "CommandKeyRef";
        private const string PredictionKeysElementName = "PredictionKeys";
        private const string PredictionKeyElementName = "PredictionKey";
        private const string PredictionKeyRefElementName = "PredictionKeyRef";
        private const string KeyModifiersElementName = "Modifiers";
        private const string CompositeKeyModifierElementName = "Composite";
        private const string ViewsElementName = "Views";
        private const string ViewElementName = "View";
        private const string GroupsElementName = "Groups";
        private const string GroupElementName = "Group";
        private const string KeyRefElementName = "KeyRef";

        /// <summary>
        /// Attribute names share the same exact, no-namespace matching as the element names above.
        /// </summary>
        private const string RowAttributeName = "Row";
        private const string RowsAttributeName = "Rows";
        private const string RowSpanAttributeName = "RowSpan";
        private const string ColumnAttributeName = "Column";
        private const string ColumnsAttributeName = "Columns";
        private const string ColumnSpanAttributeName = "ColumnSpan";
        private const string KeyRefAttributeName = "KeyRef";
        private const string IdAttributeName = "Id";
        private const string LabelAttributeName = "Label";
        private const string IconAttributeName = "Icon";
        private const string TogglesAttributeName = "Toggles";
        private const string TextAttributeName = "Text";
        private const string CommandAttributeName = "Command";
        private const string OrderAttributeName = "Order";
        private const string StyleAttributeName = "Style";
        private const string NameAttributeName = "Name";
        private const string RefAttributeName = "Ref";

        /// <summary>
        /// Fallbacks used when an optional span, group order or toggle attribute is missing; the
        /// spans also apply when their value cannot be parsed.
        /// </summary>
        private const int DefaultRowSpan = 1;
        private const int DefaultColumnSpan = 1;
        private const int DefaultGroupOrder = 0;
        private const bool DefaultToggles = false;

        #endregion

        /// <summary>
        /// Parse layout from a loaded XML file.
        /// </summary>
        /// <param name="path">The file URI to an XML-file containing a layout.</param>
        public ILayout Parse(Uri path)
        {
            // A null path is rejected before any loading, so callers get ArgumentNullException
            // rather than a wrapped load error.
            if (path == null)
            {
                throw new ArgumentNullException(paramName: nameof(path), message: "Keyboard layout path must not be null!");
            }

            // Relative URIs have no AbsoluteUri, so their original text is passed on to
            // XDocument.Load unchanged.
            var uriToString = path.IsAbsoluteUri ? path.AbsoluteUri : path.OriginalString;

            XDocument layoutDocument;

            try
            {
                // XDocument.Load reads and parses in one step, so malformed XML is also caught
                // below and reported as a load failure.
                layoutDocument = XDocument.Load(uriToString);
            }
            catch (Exception ex)
            {
                // Every load exception, whether it comes from a missing file, an access error or
                // invalid XML, is rethrown as FileNotFoundException with the cause kept as the
                // inner exception.
                throw new FileNotFoundException(
                    message: string.Format(CultureInfo.InvariantCulture, "Failed to load keyboard layout file at: {0}", uriToString),
                    innerException: ex);
            }

            return Parse(layoutDocument);
        }

        /// <summary>
        /// Parse layout from a XML-stream.
        /// </summary>
        /// <param name="stream">The stream containing a layout XML.</param>
        public ILayout Parse(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(paramName: nameof(stream), message: "Keyboard layout stream must not be null!");
            }

            XDocument layoutDocument;

            try
            {
                // The stream is read from its current position and is not disposed here; the
                // caller keeps ownership.
                layoutDocument = XDocument.Load(stream);
            }
            catch (Exception ex)
            {
                // Same wrapping as for URIs: any failure while loading or parsing the stream
                // becomes FileNotFoundException.
                throw new FileNotFoundException(message: "Failed to load keyboard layout from stream!", innerException: ex);
            }

            return Parse(layoutDocument);
        }

        /// <summary>
        /// Shared entry point for both public overloads; it can also be called directly with an
        /// already loaded document, which skips the FileNotFoundException wrapping.
        /// </summary>
        internal static ILayout Parse(XDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            var root = document.Root;

            if (root == null)
            {
                // The whole document text is put into the message to help locate the problem; it
                // can be long for large inputs.
                throw new XmlException(message: $"Failed to find a root element in the layout!\n{document}");
            }

            // The root must carry an Id attribute; the name of the root element itself is never
            // checked.
            var id = ExtractAttribute(element: root, attributeName: IdAttributeName, throwIfNotFound: true).Value;
            var rowsAndColumns = GetRowsAndColumns(root: root);
            var version = GetVersion(root: root);
            var language = GetLanguage(root: root);
            // This list is filled by all three key readers in turn, and each reader checks new Ids
            // against it, which is what rejects an Id reused across key kinds.
            var keys = new List<IKey>();
            // Order matters: text keys enter the shared list first, so a command or prediction key
            // that reuses a text key's Id is the one reported as a duplicate.
            var textKeys = GetTextKeys(root: root, keys: keys);
            var commandKeys = GetCommandKeys(root: root, keys: keys);
            var predictionKeys = GetPredictionKeys(root: root, keys: keys);

            // Each key section is optional on its own, but at least one key of any kind is
            // required; for example, a layout with only PredictionKeys still passes.
            if (!keys.Any())
            {
                throw new XmlException(message: $"Failed to create layout because there is no keys in layout!\n{document}");
            }

            // Views receive the typed lists rather than the shared list, so a TextKeyRef can only
            // point at a text key even when a command key has the same Id.
            var views = GetViews(
                root: root,
                textKeys: textKeys,
                commandKeys: commandKeys,
                predictionKeys: predictionKeys);

            return new Layout(
                id: id,
                version: version,
                language: language,
                rows: rowsAndColumns.Item1,
                columns: rowsAndColumns.Item2,
                keys: keys,
                views: views);
        }

        /// <summary>
        /// Reads each TextKey child of TextKeys into a TextKey, appending it both to the shared
        /// keys list and to the returned text-key list; a missing TextKeys element yields an empty
        /// list.
        /// </summary>
        internal static IEnumerable<ITextKey> GetTextKeys(XElement root, IList<IKey> keys)
        {
            var textKeys = new List<ITextKey>();
            var textKeysElement = ExtractElement(parent: root, elementName: TextKeysElementName, throwIfNotFound: false);

            if (textKeysElement == null)
            {
                return textKeys;
            }

            // Only direct TextKey children count; other child elements of TextKeys are ignored.
            var textKeyElements = ExtractElements(parent: textKeysElement, elementName: TextKeyElementName, throwIfNotFound: false);

            foreach (var textKeyElement in textKeyElements)
            {
                // CreateKey checks the Id against keys collected so far and reads the common
                // attributes, so it must run before this key is added below.
                var key = CreateKey(keyElement: textKeyElement, keys: keys);
                var textAttribute = ExtractAttribute(element: textKeyElement, attributeName: TextAttributeName, throwIfNotFound: true);
                // Null when the key has no Modifiers element or that element is empty.
                var modifiers = GetModifiersFromKey(keyElement: textKeyElement);

                var textKey = new TextKey(key: key, text: textAttribute.Value, modifiers: modifiers);

                // Adding to the shared list right away lets the next element's duplicate check see
                // this key.
                keys.Add(item: textKey);
                textKeys.Add(textKey);
            }

            return textKeys;
        }

        /// <summary>
        /// Same pattern as GetTextKeys, adding a required Command attribute and an optional Toggles
        /// flag; a missing CommandKeys element yields an empty list.
        /// </summary>
        internal static IEnumerable<ICommandKey> GetCommandKeys(XElement root, IList<IKey> keys)
        {
            var commandKeys = new List<ICommandKey>();
            var commandKeysElement = ExtractElement(parent: root, elementName: CommandKeysElementName, throwIfNotFound: false);

            if (commandKeysElement == null)
            {
                return commandKeys;
            }

            var commandKeyElements = ExtractElements(parent: commandKeysElement, elementName: CommandKeyElementName, throwIfNotFound: false);

            foreach (var commandKeyElement in commandKeyElements)
            {
                var key = CreateKey(keyElement: commandKeyElement, keys: keys);
                var commandAttribute = ExtractAttribute(element: commandKeyElement, attributeName: CommandAttributeName, throwIfNotFound: true);
                var toggles = ExtractAttribute(element: commandKeyElement, attributeName: TogglesAttributeName, throwIfNotFound: false)?.Value;
                // Stays false when Toggles is missing, empty or whitespace, because TryParse is
                // then never called.
                var togglesValue = DefaultToggles;

                // bool.TryParse accepts "true" or "false" in any casing, e.g. Toggles="True" gives
                // true; any other non-blank text, such as "1" or "yes", throws.
                if (!string.IsNullOrWhiteSpace(toggles) && !bool.TryParse(value: toggles, result: out togglesValue))
                {
                    throw new XmlException(
                        message: $"Value of attribute {TogglesAttributeName} must be a bool! Value: {toggles}");
                }

                var modifiers = GetModifiersFromKey(commandKeyElement);

                var commandKey = new CommandKey(
                    key: key,
                    command: commandAttribute.Value,
                    toggles: togglesValue,
                    modifiers: modifiers);

                keys.Add(item: commandKey);
                commandKeys.Add(item: commandKey);
            }

            return commandKeys;
        }

        /// <summary>
        /// Same pattern again, with a required integer Order on each PredictionKey; a missing
        /// PredictionKeys element yields an empty list.
        /// </summary>
        internal static IEnumerable<IPredictionKey> GetPredictionKeys(XElement root, IList<IKey> keys)
        {
            var predictionKeys = new List<IPredictionKey>();
            var predictionKeysElement = ExtractElement(parent: root, elementName: PredictionKeysElementName, throwIfNotFound: false);

            if (predictionKeysElement == null)
            {
                return predictionKeys;
            }

            var predictionKeyElements = ExtractElements(
                parent: predictionKeysElement,
                elementName: PredictionKeyElementName,
                throwIfNotFound: false);

            foreach (var predictionKeyElement in predictionKeyElements)
            {
                var key = CreateKey(keyElement: predictionKeyElement, keys: keys);
                var order = ExtractAttribute(element: predictionKeyElement, attributeName: OrderAttributeName, throwIfNotFound: true);
                int orderValue;
                // NumberStyles.Any with the invariant culture accepts surrounding whitespace, a
                // sign and thousands separators, e.g. "1,000" gives 1000; text like "first"
                // throws.
                if (!int.TryParse(s: order.Value, style: NumberStyles.Any, provider: CultureInfo.InvariantCulture, result: out orderValue))
                {
                    throw new XmlException(
                        message: $"Value of element {OrderAttributeName} must be an integer! Value: {order.Value}");
                }

                var predictionKey = new PredictionKey(
                    key: key,
                    order: orderValue);

                keys.Add(item: predictionKey);
                predictionKeys.Add(item: predictionKey);
            }

            return predictionKeys;
        }

        /// <summary>
        /// Reads the required Rows and Columns attributes of the root as invariant-culture
        /// integers; only whitespace and a leading sign are allowed, so "3" gives 3 and "3.0"
        /// throws.
        /// </summary>
        private static Tuple<int, int> GetRowsAndColumns(XElement root)
        {
            var rows = ExtractAttribute(element: root, attributeName: RowsAttributeName, throwIfNotFound: true).Value;
            var columns = ExtractAttribute(element: root, attributeName: ColumnsAttributeName, throwIfNotFound: true).Value;

            int rowValue;
            if (!int.TryParse(s: rows, style: NumberStyles.Integer, provider: CultureInfo.InvariantCulture, result: out rowValue))
            {
                throw new XmlException(message: $"Value of attribute {RowsAttributeName} must be an integer! Value: {rows}");
            }

            int columnValue;
            if (!int.TryParse(s: columns, style: NumberStyles.Integer, provider: CultureInfo.InvariantCulture, result: out columnValue))
            {
                throw new XmlException(message: $"Value of attribute {ColumnsAttributeName} must be an integer! Value: {columns}");
            }

            return new Tuple<int, int>(item1: rowValue, item2: columnValue);
        }

        /// <summary>
        /// Requires a Version element with a Number child and parses that child's text as a double
        /// in the invariant culture, so "1.5" gives 1.5 on any machine culture.
        /// </summary>
        private static ILayoutVersion GetVersion(XElement root)
        {
            var versionElement = ExtractElement(parent: root, elementName: VersionElementName, throwIfNotFound: true);
            var number = ExtractElement(parent: versionElement, elementName: VersionNumberElementName, throwIfNotFound: true).Value;

            double numberValue;
            if (!double.TryParse(s: number, style: NumberStyles.Any, provider: CultureInfo.InvariantCulture, result: out numberValue))
            {
                throw new XmlException(
                    message: $"Value of element {VersionNumberElementName} must be a double! Value: {number}");
            }

            return new LayoutVersion(number: numberValue);
        }

        /// <summary>
        /// Language and its Code child are required; Name is optional and stays null when absent.
        /// </summary>
        private static ILayoutLanguage GetLanguage(XElement root)
        {
            var languageElement = ExtractElement(parent: root, elementName: LanguageElementName, throwIfNotFound: true);
            var name = ExtractElement(parent: languageElement, elementName: LanguageNameElementName, throwIfNotFound: false)?.Value;
            var code = ExtractElement(parent: languageElement, elementName: LanguageCodeElementName, throwIfNotFound: true).Value;

            return new LayoutLanguage(name: name, code: code);
        }

        /// <summary>
        /// Builds one LayoutView per View element, gathering its key placements from the three
        /// kinds of key references and its optional group tree.
        /// </summary>
        private static IEnumerable<ILayoutView> GetViews(
            XElement root,
            IEnumerable<ITextKey> textKeys,
            IEnumerable<ICommandKey> commandKeys,
            IEnumerable<IPredictionKey> predictionKeys)
        {
            // The Views element and at least one View inside it are both required; either being
            // absent throws.
            var viewElements = ExtractElements(
                parent: ExtractElement(parent: root, elementName: ViewsElementName, throwIfNotFound: true),
                elementName: ViewElementName,
                throwIfNotFound: true);

            var views = new List<ILayoutView>();

            foreach (var viewElement in viewElements)
            {
                // Each view needs an Id; Ids are not checked for uniqueness across views.
                var viewId = ExtractAttribute(viewElement, IdAttributeName, true).Value;
                // Placements are appended by kind: all text refs, then all command refs, then all
                // prediction refs, whatever order they have in the document.
                var elements = new List<IKeyElement<IKey>>();

                var textKeyRefElements = ExtractElements(
                    parent: viewElement,
                    elementName: TextKeyRefElementName,
                    throwIfNotFound: false);

                if (textKeyRefElements != null && textKeyRefElements.Any())
                {
                    foreach (var textKeyRefElement in textKeyRefElements)
                    {
                        // The reference must name a key in the text-key list, otherwise
                        // XmlException is thrown.
                        var keyElement = CreateKeyElementFromKeyRef(element: textKeyRefElement, keys: textKeys);

                        elements.Add(item: keyElement);
                    }
                }

                var commandKeyRefElements = ExtractElements(
                    parent: viewElement,
                    elementName: CommandKeyRefElementName,
                    throwIfNotFound: false);

                if (commandKeyRefElements != null && commandKeyRefElements.Any())
                {
                    foreach (var commandKeyRefElement in commandKeyRefElements)
                    {
                        var keyElement = CreateKeyElementFromKeyRef(element: commandKeyRefElement, keys: commandKeys);

                        elements.Add(item: keyElement);
                    }
                }

                var predictionKeyRefElements = ExtractElements(
                    parent: viewElement,
                    elementName: PredictionKeyRefElementName,
                    throwIfNotFound: false);

                if (predictionKeyRefElements != null && predictionKeyRefElements.Any())
                {
                    foreach (var predictionKeyRefElement in predictionKeyRefElements)
                    {
                        var keyElement = CreateKeyElementFromKeyRef(element: predictionKeyRefElement, keys: predictionKeys);

                        elements.Add(item: keyElement);
                    }
                }

                // A view without a Groups element keeps this empty list rather than null.
                var groups = new List<IGroup<string>>();
                var groupsElement = ExtractElement(parent: viewElement, elementName: GroupsElementName, throwIfNotFound: false);

                if (groupsElement != null)
                {
                    // GetGroups reads Group children of Groups and recurses into nested Group
                    // elements for subgroups.
                    groups = GetGroups(element: groupsElement).ToList();
                }

                views.Add(item: new LayoutView(id: viewId, keyElements: elements, groups: groups));
            }

            return views;
        }

        /// <summary>
        /// Reads the attributes every key kind shares; the keys argument is the shared list, used
        /// only for the duplicate check.
        /// </summary>
        private static IKey CreateKey(
            XElement keyElement,
            IEnumerable<IKey> keys)
        {
            var id = ExtractAttribute(element: keyElement, attributeName: IdAttributeName, throwIfNotFound: true).Value;

            // Ordinal comparison makes Ids case-sensitive, so "Enter" and "enter" count as two
            // distinct keys.
            if (keys.Any(key => StringComparer.Ordinal.Equals(x: key.Id, y: id)))
            {
                throw new XmlException(message: $"Key with id {id} defined more than once!");
            }

            // Label, Icon and Style are all optional and stay null when absent.
            var label = ExtractAttribute(element: keyElement, attributeName: LabelAttributeName, throwIfNotFound: false)?.Value;
            var icon = ExtractAttribute(element: keyElement, attributeName: IconAttributeName, throwIfNotFound: false)?.Value;
            var style = ExtractAttribute(element: keyElement, attributeName: StyleAttributeName, throwIfNotFound: false)?.Value;

            return new Key(id: id, label: label, icon: icon, style: style);
        }

        /// <summary>
        /// Turns one ...KeyRef element into a placement of an existing key on the grid, with a
        /// required row and column and optional spans and style.
        /// </summary>
        private static IKeyElement<IKey> CreateKeyElementFromKeyRef(
            XElement element,
            IEnumerable<IKey> keys)
        {
            var keyRef = ExtractAttribute(element: element, attributeName: KeyRefAttributeName, throwIfNotFound: true).Value;

            // Matching is ordinal and only within the list passed in, which limits each reference
            // to one key kind.
            if (!keys.Any(key => string.Equals(a: key.Id, b: keyRef, comparisonType: StringComparison.Ordinal)))
            {
                throw new XmlException(message: $"Invalid key reference: {keyRef}, key not found!\n{keys.ToString()}");
            }

            // Row and Column are required, and a non-integer value throws; the values are not
            // checked against the layout's Rows and Columns.
            var row = ExtractAttribute(element: element, attributeName: RowAttributeName, throwIfNotFound: true).Value;
            int rowValue;
            if (!int.TryParse(s: row, style: NumberStyles.Integer, provider: CultureInfo.InvariantCulture, result: out rowValue))
            {
                throw new XmlException(
                    message: $"Value of attribute {RowAttributeName} must be an integer! Value: {row}");
            }

            var column = ExtractAttribute(element: element, attributeName: ColumnAttributeName, throwIfNotFound: true).Value;
            int columnValue;
            if (!int.TryParse(s: column, style: NumberStyles.Integer, provider: CultureInfo.InvariantCulture, result: out columnValue))
            {
                throw new XmlException(
                    message: $"Value of attribute {ColumnAttributeName} must be an integer! Value: {column}");
            }

            int rowSpanValue;
            // A missing RowSpan gives TryParse null, which fails, so the span falls back to 1; an
            // unparsable value such as "wide" falls back the same way instead of throwing.
            if (!int.TryParse(
                s: ExtractAttribute(element: element, attributeName: RowSpanAttributeName, throwIfNotFound: false)?.Value,
                style: NumberStyles.Integer,
                provider: CultureInfo.InvariantCulture,
                result: out rowSpanValue))
            {
                rowSpanValue = DefaultRowSpan;
            }

            int columnSpanValue;
            // ColumnSpan follows the same rule: a missing or unparsable value becomes 1, e.g.
            // ColumnSpan="2" gives 2 and ColumnSpan="x" gives 1.
            if (!int.TryParse(
                s: ExtractAttribute(element: element, attributeName: ColumnSpanAttributeName, throwIfNotFound: false)?.Value,
                style: NumberStyles.Integer,
                provider: CultureInfo.InvariantCulture,
                result: out columnSpanValue))
            {
                columnSpanValue = DefaultColumnSpan;
            }

            // This Style belongs to the placement and is separate from any Style read on the key
            // itself in CreateKey.
            var style = ExtractAttribute(element: element, attributeName: StyleAttributeName, throwIfNotFound: false)?.Value;

            // The same ordinal match as the check above picks the key, which is therefore known to
            // exist.
            return new KeyElement<IKey>(
                key: keys.First(key => string.Equals(a: key.Id, b: keyRef, comparisonType: StringComparison.Ordinal)),
                style: style,
                row: rowValue,
                column: columnValue,
                rowSpan: rowSpanValue,
                columnSpan: columnSpanValue);
        }

        /// <summary>
        /// Maps modifier states to key references read from a key's Modifiers element; it returns
        /// null, not an empty map, when that element is missing or has no children.
        /// </summary>
        private static IReadOnlyDictionary<Modifiers, string> GetModifiersFromKey(XElement keyElement)
        {
            var modifiersElement = ExtractElement(parent: keyElement, elementName: KeyModifiersElementName, throwIfNotFound: false);

            if (modifiersElement is null)
            {
                return null;
            }

            // All child elements are read regardless of name; their names decide the modifier.
            var modifierElements = ExtractElements(parent: modifiersElement, throwIfNotFound: false);

            if (modifierElements is null || !modifierElements.Any())
            {
                return null;
            }

            var keyMap = new Dictionary<Modifiers, string>();

            foreach (var modifierElement in modifierElements)
            {
                // KeyRef is required on every child and is read before the name is checked, so
                // even a child with an unrecognized name throws if it lacks KeyRef.
                var refValue = ExtractAttribute(element: modifierElement, attributeName: KeyRefAttributeName, throwIfNotFound: true).Value;

                // The element's local name is parsed case-insensitively as a Modifiers member; a
                // matching child maps that single modifier to its KeyRef.
                if (Enum.TryParse(value: modifierElement.Name.LocalName, ignoreCase: true, result: out Modifiers modifier))
                {
                    // Dictionary.Add throws ArgumentException if the same modifier value appears
                    // twice, including when a composite below combines to a value already present.
                    keyMap.Add(key: modifier, value: refValue);
                }
                else if (string.Equals(a: modifierElement.Name.LocalName, b: CompositeKeyModifierElementName, comparisonType: StringComparison.Ordinal))
                {
                    // The composite's own children name the modifiers to combine; their KeyRef
                    // attributes are not read, only the composite's KeyRef is used.
                    var compositeModifier = Modifiers.None;
                    var compositedModifierElements = ExtractElements(
                        parent: modifierElement,
                        throwIfNotFound: false);

                    if ((compositedModifierElements != null) && compositedModifierElements.Any())
                    {
                        foreach (var compositedModifierElement in compositedModifierElements)
                        {
                            if (Enum.TryParse(
                                value: compositedModifierElement.Name.LocalName,
                                ignoreCase: true,
                                result: out modifier))
                            {
                                // The first recognized child replaces None and later ones are ORed
                                // in, e.g. children named A and B give A | B; unrecognized child
                                // names are ignored.
                                compositeModifier = compositeModifier == Modifiers.None ? modifier : compositeModifier | modifier;
                            }
                        }

                        // A Composite with children of which none is recognized still adds an
                        // entry keyed by Modifiers.None, while a Composite with no children adds
                        // nothing.
                        keyMap.Add(key: compositeModifier, value: refValue);
                    }
                }
            }

            return keyMap;
        }

        /// <summary>
        /// Reads the Group children directly under the given element and calls itself on each group
        /// to collect nested Group elements as subgroups, so the returned tree follows the XML
        /// nesting.
        /// </summary>
        private static IEnumerable<IGroup<string>> GetGroups(XElement element)
        {
            var groups = new List<IGroup<string>>();

            var groupElements = ExtractElements(
                parent: element,
                elementName: GroupElementName,
                throwIfNotFound: false);

            foreach (var groupElement in groupElements)
            {
                // Name is optional, so a group can have a null name, which also shows in the
                // duplicate message below.
                var groupName = ExtractAttribute(
                    element: groupElement,
                    attributeName: NameAttributeName,
                    throwIfNotFound: false)?.Value;

                // Order defaults to 0 when missing or blank and throws when present but not an
                // integer.
                var groupOrder = ExtractIntValueFromAttribute(
                    attribute: ExtractAttribute(
                        element: groupElement,
                        attributeName: OrderAttributeName,
                        throwIfNotFound: false),
                    defaultValue: DefaultGroupOrder);

                // Only direct KeyRef children belong to this group; KeyRefs inside nested groups
                // are read by the recursive call.
                var keyRefElements = ExtractElements(
                    parent: groupElement,
                    elementName: KeyRefElementName,
                    throwIfNotFound: false);

                var groupKeyReferences = new List<IGroupKeyRef<string>>();

                if (keyRefElements != null)
                {
                    groupKeyReferences = keyRefElements.Select(GetGroupKeyRef).ToList();
                }

                // Uniqueness is checked per group only, so the same reference may still appear in
                // a parent group and in its subgroup.
                if (!groupKeyReferences.AllItemsAreUnique())
                {
                    throw new XmlException(
                        message: $"Duplicate key references in the group: '{groupName}'");
                }

                // The recursion ends at groups that have no nested Group elements, which give an
                // empty list.
                var childGroups = GetGroups(element: groupElement);

                groups.Add(
                    item: new Group<string>(
                        name: groupName,
                        order: groupOrder,
                        keys: groupKeyReferences,
                        subgroups: childGroups));
            }

            return groups;
        }

        /// <summary>
        /// A group's key reference uses a Ref attribute, unlike the KeyRef attribute on the
        /// view-level ref elements; Ref is required and Order defaults to 0.
        /// </summary>
        private static IGroupKeyRef<string> GetGroupKeyRef(XElement element)
        {
            var keyRef = ExtractAttribute(element: element, attributeName: RefAttributeName, throwIfNotFound: true)?.Value;
            var order = ExtractIntValueFromAttribute(
                attribute: ExtractAttribute(
                    element: element,
                    attributeName: OrderAttributeName,
                    throwIfNotFound: false),
                defaultValue: DefaultGroupOrder);

            return new GroupKeyRef<string>(
                reference: keyRef,
                order: order);
        }

        /// <summary>
        /// Returns defaultValue for a missing attribute or a blank value, otherwise parses with
        /// NumberStyles.Any; e.g. Order="" gives 0, Order="3" gives 3 and Order="x" throws.
        /// </summary>
        private static int ExtractIntValueFromAttribute(XAttribute attribute, int defaultValue)
        {
            int intValue = defaultValue;

            if (!string.IsNullOrWhiteSpace(attribute?.Value)
                && !int.TryParse(
                s: attribute.Value,
                style: NumberStyles.Any,
                provider: CultureInfo.InvariantCulture,
                result: out intValue))
            {
                throw new XmlException(
                    message: $"Value of attribute {attribute.Name} must be an integer! Value: {attribute.Value}");
            }

            return intValue;
        }

        /// <summary>
        /// Looks up an attribute by its unqualified name, returning null when absent unless
        /// throwIfNotFound asks for an XmlException.
        /// </summary>
        private static XAttribute ExtractAttribute(XElement element, string attributeName, bool throwIfNotFound)
        {
            var attribute = element.Attribute(name: attributeName);

            if ((attribute is null) && throwIfNotFound)
            {
                throw new XmlException(message: $"Could not find attribute: {attributeName}!\n{element}");
            }

            return attribute;
        }

        /// <summary>
        /// Returns the first direct child with the given name; deeper descendants are not searched.
        /// </summary>
        private static XElement ExtractElement(XElement parent, string elementName, bool throwIfNotFound)
        {
            var element = parent.Element(name: elementName);

            if ((element is null) && throwIfNotFound)
            {
                throw new XmlException(message: $"Could not find element: {elementName}!\n{parent}");
            }

            return element;
        }

        /// <summary>
        /// Elements never returns null, so only the emptiness check matters; the returned sequence
        /// is lazy and is read again each time a caller enumerates it.
        /// </summary>
        private static IEnumerable<XElement> ExtractElements(XElement parent, string elementName, bool throwIfNotFound)
        {
            var elements = parent.Elements(name: elementName);

            if ((elements == null || !elements.Any()) && throwIfNotFound)
            {
                throw new XmlException(message: $"Could not find any {elementName}-elements!\n{parent}");
            }

            return elements;
        }

        /// <summary>
        /// Variant that returns every direct child whatever its name, used for modifier elements
        /// whose names carry the meaning.
        /// </summary>
        private static IEnumerable<XElement> ExtractElements(XElement parent, bool throwIfNotFound)
        {
            var elements = parent.Elements();

            if ((elements is null || !elements.Any()) && throwIfNotFound)
            {
                throw new XmlException(message: $"Could not find any elements!\n{parent}");
            }

            return elements;
        }
    }
}
