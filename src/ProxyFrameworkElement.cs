/*
 * Lets one object stand for the controls with the same name across many pages, so one property
 * assignment updates all of them. Each proxy adds itself to a static list when it is constructed.
 * Register then asks each proxy to find its named control on the page and store it with the page
 * as an Element, and Unregister removes those entries and detaches handlers. Getters read the
 * first stored element and return a fixed default when none is stored. ProxyBrush keeps a brush
 * per page, looked up from that page's resources, so setters can give each page its own brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Markup;

namespace MvvmTest {
// Elements

    public abstract class ProxyFrameworkElement {

        /// <summary>
        /// Proxies are added here and never removed. Register walks this list, so a proxy
        /// constructed after a page was registered never gets an entry for that page.
        /// </summary>
        static List<ProxyFrameworkElement> proxyFrameworkElements = new List<ProxyFrameworkElement> ();
        protected string name;
        /// <summary>
        /// Holds one entry per registered page on which the named control was found with the
        /// expected type, in registration order, so index 0 is the earliest page still registered.
        /// </summary>
        protected List<Element> elements = new List<Element> ();

        /// <summary>
        /// Subclasses look the name up on the page and add an Element only when the type matches; a
        /// missing or mismatched name is skipped without error.
        /// </summary>
        protected abstract void Register2 (Page page);

        protected ProxyFrameworkElement (string name) {
            this.name = name;
            proxyFrameworkElements.Add (this);
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries the loop has not reached yet.
        /// </summary>
        protected virtual void Unregister2 (Page page) {
            for (int i = elements.Count - 1 ; i >= 0 ; i--)
                if (elements [i] . page == page)
                    elements.RemoveAt (i);
        }


        /// <summary>
        /// Counts the pages where the control was found, which can be fewer than the registered
        /// pages.
        /// </summary>
        public int Count { get { return elements.Count; } }


               public override string ToString () { return name; }


        /// <summary>
        /// Border and TextBlock do not derive from Control, so the cast is chosen by proxy type.
        /// The brush is resolved per page: with bdrStop and brushHighlight, a page defining that
        /// resource gets its own brush and the others get MistyRose.
        /// </summary>
        public ProxyBrush Background {
            set {
                foreach (Element e in elements)
                    if (this is ProxyBorder)
                        e.asBorder.Background = value.GetBrush (e.page);
                    else if (this is ProxyTextBlock)
                        e.asTextBlock.Background = value.GetBrush (e.page);
                    else
                        e.asControl.Background = value.GetBrush (e.page);
            }
        }

        /// <summary>
        /// Border has no Foreground property, so the inherited TextElement.Foreground is set on it,
        /// and text inside the border picks it up.
        /// </summary>
        public ProxyBrush Foreground {
            set {
                foreach (Element e in elements)
                    if (this is ProxyTextBlock)
                        e.asTextBlock.Foreground = value.GetBrush (e.page);
                    else if (this is ProxyBorder)
                        e.asBorder.SetValue (TextElement.ForegroundProperty, value.GetBrush (e.page));
                    else
                        e.asControl.Foreground = value.GetBrush (e.page);
            }
        }

             public bool IsEnabled {
            set {
                foreach (Element e in elements)
                    e.element.IsEnabled = value;
            }
                 // Reports the earliest page's control, or true when none is stored.
                 get { return elements.Count > 0 ? elements [0] . element . IsEnabled : true; }
        }

                       public object ToolTip {
            set {
                foreach (Element e in elements)
                    e.element.ToolTip = value;
            }
                 get { return elements.Count > 0 ? elements [0] . element . ToolTip : null; }
        }

           public Visibility Visibility {
            set {
                foreach (Element e in elements)
                    e.element.Visibility = value;
            }
                 // Hidden is returned when no control is stored.
                 get { return elements.Count > 0 ? elements [0] . element . Visibility : Visibility.Hidden; }
        }


         /// <summary>
         /// Separate from ProxyBrush's list. The Contains check stops a second Register of the same
         /// page from adding duplicate Elements and duplicate Click or TextChanged subscriptions.
         /// </summary>
         static List<Page> registeredPages = new List<Page> ();
        public static int RegisteredPageCount { get { return registeredPages.Count ; } }

        public static void Register (Page page) {
            if (!registeredPages.Contains (page)) {
                registeredPages.Add (page);
                foreach (ProxyFrameworkElement pe in proxyFrameworkElements)
                    pe.Register2 (page);
            }
        }

        /// <summary>
        /// A page that is not registered is ignored. Element entries for the page are dropped, and
        /// the Click and TextChanged handlers attached during registration are detached.
        /// </summary>
        public static void Unregister (Page page) {
            if (registeredPages.Contains (page)) {
                registeredPages.Remove (page);
                foreach (ProxyFrameworkElement pe in proxyFrameworkElements)
                    pe.Unregister2 (page);
            }
        }

        /// <summary>
        /// Pairs a control with its page. For a Button it also keeps the first two TextBlocks in
        /// its content, so SetLabel can change their text without replacing the button's layout.
        /// </summary>
        protected struct Element {
            public readonly FrameworkElement element;
            public readonly Page page;
            public readonly TextBlock buttonLabel1, buttonLabel2;
            public Element (object element, Page page) { 
                this.element = (FrameworkElement) element ; 
                this.page = page; 
                buttonLabel1 = buttonLabel2 = null;

                if (element is Button)
                    FindTextBlocks ((element as Button) . Content, ref buttonLabel1, ref buttonLabel2);
                }


            /// <summary>
            /// Searches the logical tree depth-first and fills tb1, then tb2, in the order found.
            /// It returns true once both are set, which ends the search early. For a StackPanel
            /// holding TextBlocks A and B, tb1 is A and tb2 is B. String content matches neither
            /// branch, so both stay null.
            /// </summary>
            bool FindTextBlocks (object element, ref TextBlock tb1, ref TextBlock tb2) {
                if (element is TextBlock) {
                    if (tb1 == null)
                        tb1 = (TextBlock) element;
                    else if (tb2 == null)
                        tb2 = (TextBlock) element;
                }
                else if (element is FrameworkElement)
                {
                    foreach (object o in LogicalTreeHelper.GetChildren ((FrameworkElement) element) )
                    if (o is FrameworkElement)
                        if (FindTextBlocks (o, ref tb1, ref tb2))
                            return true;
                }
                return tb2 != null ;
            }

                  /// <summary>
                  /// Each cast throws if the element has another type. Each subclass uses only the
                  /// accessor for the type it checked in Register2.
                  /// </summary>
                  public Border       asBorder     { get { return         (Border) element ; } }
                    public Button       asButton     { get { return         (Button) element ; } }
                    public Control      asControl    { get { return        (Control) element ; } }
                    public ProgressBar  asProgressBar{ get { return   (ProgressBar) element ; } }
                    public TabItem      asTabItem    { get { return       (TabItem) element ; } }
                    public TextBlock    asTextBlock  { get { return     (TextBlock) element ; } }
                    public TextBox      asTextBox    { get { return       (TextBox) element ; } }
        }
    }

        public class ProxyBorder : ProxyFrameworkElement {
            public ProxyBorder (string name) : base (name) {
            }

            protected override void Register2 (Page page) {
                    object e = page.FindName (name);
                    if (e is Border)
                            elements.Add (new Element (e, page));
            }
            
            
        }

        /// <summary>
        /// The Click of every registered button is relayed through the one Click event.
        /// </summary>
        public class ProxyButton : ProxyFrameworkElement {
            public ProxyButton (string name) : base (name) {
            }

            protected override void Register2 (Page page) {
                    object e = page.FindName (name);
                    if (e is Button) {
                        elements.Add (new Element (e, page));
                        (e as Button) . Click += Click2;
                    }
            }

            /// <summary>
            /// Handlers are detached before the base removes the entries, because afterwards there
            /// is no reference left to unsubscribe from.
            /// </summary>
            protected override void Unregister2 (Page page) {
                    foreach (Element e in elements)
                        if (e.page == page)
                            e.asButton.Click -= Click2;
                    base.Unregister2 (page);
            }


                   /// <summary>
                   /// With no TextBlock found, line1 replaces the whole Content and line2 is
                   /// ignored. Otherwise the first TextBlock gets line1, and the second changes
                   /// only when it exists and line2 is given. SetLabel("START") leaves a second
                   /// line's text as it was.
                   /// </summary>
                   public void SetLabel (string line1, string line2 = null) {
                 foreach (Element b in elements)
                    if (b.buttonLabel1 == null)
                        b.asButton.Content = line1;
                    else {
                        b.buttonLabel1.Text = line1;
                        if (b.buttonLabel2 != null && line2 != null)
                            b.buttonLabel2.Text = line2;
                    }
            }

                    public string Text { set { SetLabel (value) ; } }

            
            
                    public event RoutedEventHandler Click ;
                    /// <summary>
                    /// The original sender is passed on, so a handler can tell which page's button
                    /// was clicked.
                    /// </summary>
                    void Click2 (object sender, RoutedEventArgs e) {
                        if (Click != null)
                            Click (sender, e);
                    }
        }

        public class ProxyProgressBar : ProxyFrameworkElement {
            public ProxyProgressBar (string name) : base (name) {
            }

            protected override void Register2 (Page page) {
                    object e = page.FindName (name);
                    if (e is ProgressBar)
                            elements.Add (new Element (e, page));
            }
            
            public bool IsIndeterminate {
                set {
                    foreach (Element e in elements)
                        e.asProgressBar.IsIndeterminate = value;
                }
                // Returns true when no control is stored.
                get { return elements.Count > 0 ? elements[0].asProgressBar.IsIndeterminate : true; }
            }
        }

        public class ProxyTabItem : ProxyFrameworkElement {
            public ProxyTabItem (string name) : base (name) {
            }

            protected override void Register2 (Page page) {
                    object e = page.FindName (name);
                    if (e is TabItem)
                            elements.Add (new Element (e, page));
            }
            
            public bool IsSelected {
                set {
                    foreach (Element e in elements)
                        e.asTabItem.IsSelected = value;
                }
                // Returns false when no control is stored.
                get { return elements.Count > 0 ? elements[0].asTabItem.IsSelected : false; }
            }
        }

        public class ProxyTextBlock : ProxyFrameworkElement {
            public ProxyTextBlock (string name) : base (name) {
            }

            protected override void Register2 (Page page) {
                    object e = page.FindName (name);
                    if (e is TextBlock)
                            elements.Add (new Element (e, page));
            }
            
            public double FontSize {
                set {
                    foreach (Element b in elements)
                        b.asTextBlock.FontSize = value;
                }
                get { return elements.Count > 0 ? elements[0].asTextBlock.FontSize : 0; }
            }
            
            public string Text {
                set {
                    foreach (Element b in elements)
                        b.asTextBlock.Text = value;
                }
                // Returns an empty string when no control is stored.
                get { return elements.Count > 0 ? elements[0].asTextBlock.Text : ""; }
            }
        }

        public class ProxyTextBox : ProxyFrameworkElement {
            public ProxyTextBox (string name) : base (name) {
            }

            protected override void Register2 (Page page) {
                    object e = page.FindName (name);
                    if (e is TextBox) {
                            elements.Add (new Element (e, page));
                        (e as TextBox) . TextChanged += TextChanged2;
                    }
            }

            /// <summary>
            /// Handlers are detached before the base drops the entries, as in ProxyButton.
            /// </summary>
            protected override void Unregister2 (Page page) {
                    foreach (Element e in elements)
                        if (e.page == page)
                            e.asTextBox.TextChanged -= TextChanged2;
                    base.Unregister2 (page);
            }
            
            public double FontSize {
                set {
                    foreach (Element e in elements)
                        e.asTextBox.FontSize = value;
                }
                get { return elements.Count > 0 ? elements[0].asTextBox.FontSize : 0; }
            }

                    /// <summary>
                    /// A box with keyboard focus is skipped, so text pushed from elsewhere does not
                    /// overwrite what the user is typing in it.
                    /// </summary>
                    public string Text {
                set {
                    foreach (Element e in elements) {
                        TextBox tb = e.asTextBox;
                        if (!tb.IsKeyboardFocused)
                            tb.Text = value;
                    }
                }
                 get { return elements.Count > 0 ? elements [0] . asTextBox . Text : ""; }
            }

            public event TextChangedEventHandler TextChanged ;
            /// <summary>
            /// With more than one registered page, the edited text is copied into every other box.
            /// Those assignments can raise TextChanged on the other boxes and re-enter this
            /// handler. The check counts registered pages, not stored boxes.
            /// </summary>
            void TextChanged2 (object sender, TextChangedEventArgs e) {
                if (ProxyFrameworkElement.RegisteredPageCount > 1) {
                    string text = (sender as TextBox).Text;
                    foreach (Element x in elements) {
                        TextBox tb = x.asTextBox;
                        if (tb != sender)
                            tb.Text = text;
                    }
                }
            
                if (TextChanged != null)
                    TextChanged (sender, e);
            }
        }

             /// <summary>
             /// Names a brush resource and remembers the brush each page resolves for it, falling
             /// back to a default.
             /// </summary>
             public class ProxyBrush {
                 static List<ProxyBrush> proxyBrushes = new List<ProxyBrush> ();
                 /// <summary>
                 /// Kept separately from ProxyFrameworkElement's page list and filled only by
                 /// ProxyBrush.Register.
                 /// </summary>
                 static List<Page> registeredPages = new List<Page> ();
                 Dictionary<Page, Brush> brushMap = new Dictionary<Page, Brush> ();
                 string name;
                 Brush defaultBrush; // used if not defined by a Page.

                 public ProxyBrush (string name, Brush defaultBrush = null) {
                    this.name = name;
                    // When no default is given, Transparent is used.
                    this.defaultBrush = defaultBrush != null ? defaultBrush : Brushes.Transparent;
                    proxyBrushes.Add (this);
                 }

                 /// <summary>
                 /// TryFindResource searches from the page outward. A result that is not a Brush
                 /// removes any earlier entry, so a re-registration does not keep a stale brush.
                 /// </summary>
                 void Register2 (Page page) {
                    object b = page.TryFindResource (name);
                    if (b is Brush)
                        brushMap [page] = (Brush) b;
                    else
                        brushMap.Remove (page) ;
                 }
                 void Unregister2 (Page page) {
                    brushMap.Remove (page) ;
                 }
                 public int Count { get { return brushMap.Count ; } }
                    
                 public override string ToString () { return name; }

            /// <summary>
            /// Returns the brush found for this page, or the default for pages that had none or
            /// were never registered.
            /// </summary>
            public Brush GetBrush (Page page) {
                Brush b;
                if (brushMap.TryGetValue (page, out b))
                    return b;
                return defaultBrush;
            }

                 
                 public static int RegisteredPageCount { get { return registeredPages.Count ; } }

                 /// <summary>
                 /// Unlike ProxyFrameworkElement.Register, a page that is already registered has
                 /// all brushes looked up again rather than being ignored. UpdateAllRegisteredPages
                 /// relies on this.
                 /// </summary>
                 public static void Register (Page page) {
                    if (!registeredPages.Contains (page))
                        registeredPages.Add (page);
                    
                    foreach (ProxyBrush pb in proxyBrushes)
                        pb.Register2 (page);
                 }

            /// <summary>
            /// Each p is already in the list, so Register adds nothing and the loop does not change
            /// the list it walks.
            /// </summary>
            public static void UpdateAllRegisteredPages () {
                foreach (Page p in registeredPages)
                    Register (p);
            }

                 /// <summary>
                 /// A page that is not registered is simply not found, and each brush's Remove does
                 /// nothing.
                 /// </summary>
                 public static void Unregister (Page page) {
                    registeredPages.Remove (page);
                    foreach (ProxyBrush pb in proxyBrushes)
                        pb.Unregister2 (page);
                 }
        }

    }
