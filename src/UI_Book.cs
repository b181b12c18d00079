/*
 * Shows in-game books as an animated two-page spread built with the LUI toolkit. Start fills a
 * catalogue of hard-coded Book and Page data keyed by uniqueId. OpenBook looks a book up, builds a
 * fresh container with the cover, buttons and two page slots, blanks them and starts a forward
 * flip. Update steps the cover sprite through numbered frames on a timer and, when the flip ends,
 * calls DrawPages to fill both slots by each page's layout number. NextPage and PreviousPage move
 * the left-page index by two, blank the slots with ClearPages and restart the flip. Close tears
 * the container down and raises OnClose with the book's id.
 */
using System;
using System.Collections.Generic;
using LUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton-style component: Awake stores itself in the static field so other scripts reach it as
/// UI_Book.instance. The display state below (current book, page index, animation counters) is
/// shared by the open, page-turn, draw and Update code, so only one book is shown at a time;
/// opening another book replaces the previous book's container rather than stacking a second one.
/// </summary>
public class UI_Book : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if a second UI_Book existed, whichever woke last would own this field.
    /// </summary>
    public static UI_Book instance;
    /// <summary>
    /// Root of everything an open book draws. OpenBook destroys the previous one before creating a
    /// new "Books" container, and Close destroys it, so the cover, buttons, texts and page slots
    /// parented under it are removed along with it.
    /// </summary>
    private LUIRect container;
    private LUIRect container_page1;
    private LUIRect container_page2;
    /// <summary>
    /// Written true by OpenBook and false by Close; this class only writes it and never reads it.
    /// </summary>
    public bool active;
    /// <summary>
    /// Page-number labels in the bottom corners of the cover. They are created showing "1" and "2",
    /// but ClearPages overwrites them straight away with currentPage and currentPage + 1, so the
    /// opening spread actually shows 0 and 1.
    /// </summary>
    private LUI_Text text_pagenumber1;
    private LUI_Text text_pagenumber2;

    /// <summary>
    /// Catalogue filled once in Start. Entries are matched by Book.uniqueId, never by list
    /// position, so the order they are added in (14 is added before 13 below) has no effect on
    /// lookups; with a duplicated id, GetBook would return the first entry while OpenBook would end
    /// on the last.
    /// </summary>
    public List<Book> books = new List<Book>();

    /// <summary>
    /// The two on-screen page slots: UIPage1 holds the left page (currentPage), UIPage2 the right
    /// (currentPage + 1). Both are rebuilt by MakeUIPage on every OpenBook, and ClearPages and
    /// DrawPages each iterate over exactly these two.
    /// </summary>
    public UIPage UIPage1;
    public UIPage UIPage2;

    /// <summary>
    /// The cover image whose sprite path Update swaps on every animation tick. Page containers,
    /// page-number labels and buttons are all parented to it, so they share its centre-anchored
    /// 1000 by 1000 frame.
    /// </summary>
    public LUI_Image currentBookImage;
    /// <summary>
    /// Set by OpenBook or PreloadBook and read by ClearPages, DrawPages, both page buttons, Update
    /// and Close, all of which dereference it; those paths therefore need a book to have been
    /// selected first.
    /// </summary>
    public Book currentBook;

    /// <summary>
    /// Index of the left-hand page. It starts at 0 and only changes in steps of 2, so it stays
    /// even; the right page is currentPage + 1, which may lie past the end of the book and is then
    /// drawn blank.
    /// </summary>
    public int currentPage;

    /// <summary>
    /// Seconds left before the next animation tick. Update reloads it with 0.03 after each tick and
    /// subtracts Time.deltaTime otherwise; it is not reset when a new flip starts, so a leftover
    /// positive value just delays that flip's first tick.
    /// </summary>
    public float animationUpdateTimer;
    /// <summary>
    /// While true, Update advances frames; the final tick clears it and calls DrawPages. OpenBook
    /// and both page buttons set it, and Close clears it so a closed book stops animating.
    /// </summary>
    public bool changingPage;
    /// <summary>
    /// 1 steps frames upward (opening and next page), -1 downward (previous page). Update treats
    /// any value other than 1 as downward.
    /// </summary>
    public int changingDirection;
    /// <summary>
    /// Frame number shown on the cover, kept between 1 and currentBook.animationFrames once a flip
    /// ends. Forward flips start it at 0 so the first tick shows frame 1; backward flips start it
    /// at animationFrames so the first tick shows the frame just below.
    /// </summary>
    public int currentAnimationFrame;

    /// <summary>
    /// Reusable widgets for one side of the spread plus the data currently drawn into them.
    /// MakeUIPage fills the widget lists with exactly three texts and three images; DrawPages
    /// copies a Page's layout and list references in and addresses widgets by index, so no layout
    /// can use more than three of each.
    /// </summary>
    public class UIPage
    {
        /// <summary>
        /// Copied from Page.pageLayout on each draw; only 0 to 4 produce output, and any other
        /// number leaves the slot exactly as ClearPages blanked it.
        /// </summary>
        public int layout;
        /// <summary>
        /// Parent of this slot's widgets: a 440 by 700 area on the cover, placed left or right by
        /// MakeUIPage.
        /// </summary>
        public LUIRect container;
        /// <summary>
        /// Three entries after MakeUIPage; index 0 carries plain text or a title, index 1 the body
        /// of a layout-1 page, and index 2 is only ever reset.
        /// </summary>
        public List<LUI_Text> UITexts = new List<LUI_Text>();
        public List<LUI_Image> UIImages = new List<LUI_Image>();

        /// <summary>
        /// DrawPages assigns the Page's own lists here, so these are the same List objects as the
        /// book data, not copies; changing them through the slot would change the book itself.
        /// </summary>
        public List<string> texts = new List<string>();
        public List<object> images = new List<object>();
    }

    /// <summary>
    /// Runs before any Start, so other components can reach UI_Book.instance from their own Start,
    /// but books stays empty until this object's Start has run; an OpenBook call in that window
    /// matches nothing.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Initialises the LUI core, then registers every book through object initializers. Fields left
    /// out keep Book's defaults: bookType 0, which GetAnimationFrames maps to 17 frames, and empty
    /// checks and actions. Pages left without pageLayout are layout 0, a single plain text block.
    /// animationFrames is not set here; OpenBook derives it from bookType each time a book is
    /// opened.
    /// </summary>
    void Start ()
    {
		// Called once here, ahead of every AddImage, AddText, AddContainer and AddButton call this
		// class makes when a book is opened.
		LUI.LUI_Core.instance.Setup();

        #region Story Book 1
        // Eight pages, so OpenBook adds Next and Previous buttons and the left page can be 0, 2, 4
        // or 6; at 6 the test 6 + 2 < 8 fails. The sixth page is layout 2 with image 0, giving
        // path "Books/Images/0" on the right of spread 4-5; the seventh is layout 3 and lists
        // three images, which that layout requires because it reads one per image widget.
        books.Add(new Book()
        {
            uniqueId = 1,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 reads texts[0] as a 40-point centred title in a 160-high band and
                    // texts[1] as body text 160 units lower, so every layout-1 page needs at least
                    // two strings.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "A Very Interesting Book",
                        "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum "
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Contrary to popular belief, Lorem Ipsum is not simply random text. It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the Renaissance. The first line of Lorem Ipsum, 'Lorem ipsum dolor sit amet..', comes from a line in section 1.10.32.The standard chunk of Lorem Ipsum used since the 1500s is reproduced below for those interested. Sections 1.10.32 and 1.10.33 from 'de Finibus Bonorum et Malorum' by Cicero are also reproduced in their exact original form, accompanied by English versions from the 1914 translation by H.Rackham."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Contrary to popular belief, Lorem Ipsum is not simply random text. It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the Renaissance. The first line of Lorem Ipsum, 'Lorem ipsum dolor sit amet..', comes from a line in section 1.10.32.The standard chunk of Lorem Ipsum used since the 1500s is reproduced below for those interested. Sections 1.10.32 and 1.10.33 from 'de Finibus Bonorum et Malorum' by Cicero are also reproduced in their exact original form, accompanied by English versions from the 1914 translation by H.Rackham."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the Renaissance. The first line of Lorem Ipsum, 'Lorem ipsum dolor sit amet..', comes from a line in section 1.10.32.The standard chunk of Lorem Ipsum used since the 1500s is reproduced below for those interested. Sections 1.10.32 and 1.10.33 from 'de Finibus Bonorum et Malorum' by Cicero are also reproduced in their exact original form, accompanied by English versions from the 1914 translation by H.Rackham."
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Some Interesting Title",
                        "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum "
                    }
                },
                new Page()
                {
                    pageLayout = 2,
                    images = new List<object>()
                    {
                        0
                    },
                    texts = new List<string>()
                    {
                        "It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the Renaissance"
                    }
                },
                new Page()
                {
                    pageLayout = 3,
                    images = new List<object>()
                    {
                        0,
                        0,
                        0
                    },
                    texts = new List<string>()
                    {
                        "Contrary to popular belief, Lorem Ipsum is not simply random text. It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the Renaissance(The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the RenaissanceContrary to popular belief, Lorem Ipsum is not simply random text. It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the Renaissance. The first line of Lorem Ipsum, 'Lorem ipsum dolor sit amet..', comes from a line in section 1.10.32.The standard chunk of Lorem Ipsum used since the 1500s is reproduced below for those interested. Sections 1.10.32 and 1.10.33 from 'de Finibus Bonorum et Malorum' by Cicero are also reproduced in their exact original form, accompanied by English versions from the 1914 translation by H.Rackham."
                    }
                }
            }

        });
        #endregion

        #region Story Book 2
        // bookType 1 also maps to 17 frames, but Update builds sprite paths from bookType, so this
        // book animates with the "Books/1/n" frames rather than "Books/0/n". Four pages give two
        // spreads, 0-1 and 2-3. Its second and third pages are layout 2, whose image entries
        // DrawPages appends to "Books/Images/", so "TestBook/1" becomes "Books/Images/TestBook/1".
        books.Add(new Book()
        {
            uniqueId = 2,
            bookType = 1,
            fontColor = new Color(73f/255f,13f/255f,13f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // The first page of a book is always drawn in the left slot, because OpenBook
                    // resets currentPage to 0 before the opening flip.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "A Very Evil Book",
                        "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum "
                    }
                },
                new Page()
                {
                    pageLayout = 2,
                    images = new List<object>()
                    {
                        "/TestBook/0",
                    },
                    texts = new List<string>()
                    {
                        "The furry fandom is a subculture interested in anthropomorphic animal characters with human personalities and characteristics.[1][2][3] Examples of anthropomorphic attributes include exhibiting human intelligence and facial expressions, speaking, walking on two legs, and wearing clothes. The term furry fandom is also used to refer to the community of people who gather on the internet and at furry conventions.[4]"
                    }
                },
                new Page()
                {
                    pageLayout = 2,
                    images = new List<object>()
                    {
                        "TestBook/1",
                    },
                    texts = new List<string>()
                    {
                        "Rocks are usually grouped into three main groups: igneous rocks, metamorphic rocks and sedimentary rocks. Rocks form the Earth's outer solid layer, the crust, and most of its interior, except for the liquid outer core and pockets of magma in the asthenosphere."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Contrary to popular belief, Lorem Ipsum is not simply random text. It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the Renaissance. The first line of Lorem Ipsum, 'Lorem ipsum dolor sit amet..', comes from a line in section 1.10.32.The standard chunk of Lorem Ipsum used since the 1500s is reproduced below for those interested. Sections 1.10.32 and 1.10.33 from 'de Finibus Bonorum et Malorum' by Cicero are also reproduced in their exact original form, accompanied by English versions from the 1914 translation by H.Rackham."
                    }
                }
            }
        });
        #endregion

        #region Story Book 3
        // Only two pages, so the pages.Count > 2 test fails, no Next or Previous button is added,
        // and the single opening spread is the whole book; only the close button appears.
        books.Add(new Book()
        {
            uniqueId = 3,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // The page after this one sets no pageLayout and is therefore layout 0:
                    // DrawPages writes its only string into the first text widget, at the
                    // 26-point, top-left defaults from ClearPages.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Tutorial book",
                        "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum has been the industry's standard dummy text ever since the 1500s, when an unknown printer took a galley of type and scrambled it to make a type specimen book. It has survived not only five centuries, but also the leap into electronic typesetting, remaining essentially unchanged. It was popularised in the 1960s with the release of Letraset sheets containing Lorem Ipsum passages, and more recently with desktop publishing software like Aldus PageMaker including versions of Lorem Ipsum "
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Contrary to popular belief, Lorem Ipsum is not simply random text. It has roots in a piece of classical Latin literature from 45 BC, (The Extremes of Good and Evil) by Cicero, written in 45 BC. This book is a treatise on the theory of ethics, very popular during the Renaissance. The first line of Lorem Ipsum, 'Lorem ipsum dolor sit amet..', comes from a line in section 1.10.32.The standard chunk of Lorem Ipsum used since the 1500s is reproduced below for those interested. Sections 1.10.32 and 1.10.33 from 'de Finibus Bonorum et Malorum' by Cicero are also reproduced in their exact original form, accompanied by English versions from the 1914 translation by H.Rackham."
                    }
                },
            }
        });
        #endregion

        #region Story Book 4
        // Eleven pages. NextPage steps the left page through 0, 2, 4, 6, 8 and 10 (at 8, 10 < 11
        // still passes). The last spread pairs page 10 with index 11, which GetPage answers with a
        // new empty Page, so the right side is blank but still labelled 11.
        books.Add(new Book()
        {
            uniqueId = 4,
            fontColor = new Color(61f / 255f, 57f / 255f, 39f / 255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // The leading newlines add blank lines above the title inside its centred
                    // 160-high band, and the empty second string keeps texts[1] present for layout
                    // 1's body widget.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "\n\n\n\nThe Brief History of Lord Rothar Aercrest, Champion of Imberthale\n\nAs recounted by Professor Eli Tomes of the Bronswind Academy",""
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Upon hearing the news of his father’s sickness, young Rothar Aercrest prepared to journey back home to Imberthale from the Mellorian court, where he had been receiving tutelage for the previous five years.\n\nDuring those years he had grown a particularly close bond with the Mellorian Crown Prince Arran t’Aivin, who so happened to be only a year his senior. The two are said to have exchanged loving hugs and tears in the Court of Petals while young Rothar was taking his leave."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "It would not be long until Rothar’s father passed away, leaving him to assume the mantle of the Lord of Imberthale. On the other hand, a few years later in neighboring Melloria to the southeast, \n\nPrince Arran finally ascended to the throne, assuming power from the Council of Lords Regent, which had administered the realm since his father’s untimely passing.\n\nBut some among the Mellorian lords were not best pleased by this transition and were quick to question whether King Arran was in fact yet fit to rule.  \n\n"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                         "Desperate to prove himself a strong and capable monarch, King Arran reached out to Lord Rothar, requesting Imberthale’s vassalization to the Mellorian King. But of course, the young king had asked for too much.\n\nInsulted by his request, Lord Rothar's reply was a frosty rejection, which launched King Arran into a campaign to conquer the land. The old friends were to have their reunion in the field of battle. \n\n"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Yet if King Arran was to capture Imberthale, he would have to overcome the very obstacle that had always halted the expansion of past Mellorian Kings into the north – the mountain range known as Amarien’s Wall.\n\nA single passage leads down to the lands of Imberthale, blocked by the Winter’s Light Fortress, which had already garnered a reputation for never having surrendered to a siege. Lord Rothar knew this well, as did King Arran.  \n\n"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "The King’s plan was to set up a force to guard the mountain passage, perhaps to trick the enemy into thinking a siege was yet to come, while the bulk of his army took the long journey south towards the city state of Traire, intending to loop around the mountains.\n\nSensing this, Lord Rothar had sent brave rangers to cross the mountains behind enemy lines.\n\nTheir reports confirmed his suspicions and soon he knew that if he was to survive, he was faced with only one choice – to charge the King’s forces at Amarien’s Passage with all his might. \n\n"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Divided though the King’s armies were, defending the mountain pass still lended them a significant advantage. The battle that ensued proved hard and bloody indeed and is said to have lasted for several days.\n\n In its final moments, according to legends, Lord Rothar and King Arran faced each other in the battlefield, where they undoubtedly held bitter exchanges.\n\nYet, in the end Lord Rothar’s charge prevailed."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "When the King’s army was forced to retreat, Lord Rothar managed to occupy Amberpine Valley on the Mellorian side of the mountains.\n\nArran, in turn, had to recall his armies in the south, now to the defense of his own realm. Yet he was unable to dislodge Rothar’s entrenched position in the valley, even as the war carried over a year.\n\nEventually, its outcome became decided by the King’s own disgruntled vassals.  \n\n"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                       "The Mellorian Council of Lords sent word that they had chosen to elect a new ruler and ordered King Arran to return to the Grand City of Mellor to abdicate.\n\nInfuriated, the King made his return with the entirety of his raised forces, but upon reaching the city, he was met by a unified host of the Lords’ personal banners.\n\nBattle-weary and demoralized, the King’s commanders deserted him. Arran was seized by the Lords without further bloodshed."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Lord Anteru t’Lawren was crowned Melloria’s next monarch, whose first task it was to sign peace with Lord Rothar, promising to respect Imberthale's autonomy.\n\nArran, now known as the last King of House t’Aivin, came to languish in the dungeons of Melloria for the remainder of his days.\n\nHowever, for young Rothar, something good had come out of the war. \n\n"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Indeed, during his occupation of Amberpine Valley, he had struck his eyes on a beautiful peasant woman, Fayle Aemin. Upon their return to Imberthale, the two became married.\n\nLady Fayle’s lowborn descendance raised certain eyebrows, but who would've objected to the Champion of Imberthale, Defender of the Northern Realm?\n\nThus began the rule of Lord Rothar Aercrest of Imberthale."
                    }
                },
            }
        });
        #endregion

        #region Story Book 5
        // Two pages, one spread, no page buttons. Like most entries it uses the brown 61/255,
        // 57/255, 39/255 (about 0.24, 0.22, 0.15), which ClearPages applies to every text widget
        // and both page numbers.
        books.Add(new Book()
        {
            uniqueId = 5,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Title and body strings for layout 1; a single string here would make
                    // DrawPages throw on texts[1].
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "whisky book",
                        "u turn valve n make whisky ok"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "yes"
                    }
                },
            }
        });
        #endregion

        #region Story Book 6
        // The second page is layout 2 with image "Book": DrawPages loads "Books/Images/Book" into
        // the first image widget at the top of the right slot, 400 by 400 from ClearPages, and
        // moves the text to y = -400, directly below it.
        books.Add(new Book()
        {
            uniqueId = 6,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 on the left page; the right page's layout 2 image and text are
                    // drawn in the same DrawPages call once the opening flip ends.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Spells",
                        "For as long as people sought control over magic, they’ve tried to invent spells – magic given form. But it was not until the beginning of the Age of Contemplation when Archmage Sarine Vanerian, key founder of the Vhosphoran Royal Academy of Magic, established a formal codex of spells to be taught widely. "
                    }
                },
                new Page()
                {
                pageLayout = 2,
                    images = new List<object>()
                    {
                        "Book",
                    },
                    texts = new List<string>()
                    {
                        "Of course, many spells exist outside of Vanerian’s codex too, as there are a great number of hermit sorcerers, druids, or otherwise selfish wizards who prefer to keep their secrets to themselves."
                    }
                },
            }
        });
        #endregion

        #region Story Book 7
        // bookType 2 maps to 14 frames, so the opening flip takes 15 ticks (frames 1 to 14, then
        // one more that detects the end) instead of 18, using sprites from "Books/2/n". Its second
        // page holds one empty string, which fills the right slot with nothing while still giving
        // it one text entry.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 7,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 centres a single 30-point block; see DrawPages for its 500 by 300
                    // box, which spreads across both halves of the cover.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "Here lies Tyroghar the Barbarian King, whose giant’s might ruled Imberthalesian forestlands by the sharp end of his sword. A violent tyrant remembered only for pillaging and slaughtering his own people, he was struck down by the arrow of Rowen Aercrest ‘the Swift’, first of the Lords Aercrest.\n\nMay this tomb stand in remembrance that we might never have to suffer his like again."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 8
        // Two pages and the default type-0 cover; the right page is a single empty string drawn as
        // layout 0.
        books.Add(new Book()
        {
            uniqueId = 8,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 again: the first string becomes the 40-point title, the second the
                    // body.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Budget Witcher Diary",
                        "I need to summon teh evul spirit so and so to get rid of her"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 9
        // Six pages: spreads 0-1, 2-3 and 4-5. At left page 4 the test 6 < 6 fails, so Next stops
        // there. The fifth page sets no layout and is drawn as plain text on the left of the last
        // spread.
        books.Add(new Book()
        {
            uniqueId = 9,
            fontColor = new Color(61f / 255f, 57f / 255f, 39f / 255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Every layout-1 page in this book supplies both a title and a body, matching
                    // the two indices that layout reads.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "A Short and Simple Guide to Potent Household Medicines",
                        "Written by the excellent and most esteemed Joanne Partbright\n\nCourt Alchemist to the glorius House t'Lawren, may they eternally rule with grace from Mellor's Palace of Roses."
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "The Tipsy Owl: a sleep inducing tonic",
                        "The reader will find the Tipsy Owl to be the ultimate, all-purpose sleeping agent. The reader is adviced to dissolve the agent into a warm bewerage, such as tea.\n\nApply a generous pinch to achieve a pleasant relaxation and drowsiness, but five to eight pinches in order to bring a deep sleep shortly.\n\nINSTRUCTIONS\n\nGrind the following ingredients finely:\none part Moonshade Leaf\none part Dreamy Yarrow\ntwo parts Blackslime Root"
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "WARNING:",
                        "The reader is strictly recommended not to deviate from the aforementioned instructions and treating themselves to a larger dose than necessary!\n\nLest they will consequently wake up experiencing drowsiness, irritability and 'mindfog'.\n\nIn an extreme event the reader would experience swift loss of consciousness, followed soon after by the halting of their heart. Do not therefore treat this warning lightly!"
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Rosethorn Wine: most potent of painkillers",
                        "Though there are numerous pain numbing solutions, none are as potent the Rosethorn Wine.\n\nHowever, the reader should be adviced to favor those in the treatment of the most common pains and aches, as the Rosethorn may present serious complications!\n\nPlease apply Rosethorn only in serious events of pain, follow the instructions to the letter and consult the WARNING page carefully."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                       "\n\nINSTRUCTIONS\n\nGrind the following ingredients finely:\none part Dragon's Marrow\none part Moonshade Leaf\none part Bloodvine Ivy\none part Hellhock\n\nThe reader is adviced to dissolve only a single pinch to tea, no more than once per day!"
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "WARNING:",
                        "Take note, it is absolutely imperative that the reader takes great care in NEVER exceeding the aforementioned dosage.\n\nThis cannot be overstated, as larger quantities may lead to internal bleeding, severe agony and - in the most extreme cases - they will be vomiting blood until their eventual death.\n\nThe author hereby absolves themselves of any unfortunate incidents that may occur as result of not observing the instructions given with utmost care. The reader is considered duly warned and may employ the Rosethorn at their own judgement."
                    }
                }
            }
        });
        #endregion

        #region Story Book 10
        // Seven pages: spreads 0-1, 2-3, 4-5 and 6-7, where index 7 does not exist and the right
        // side of the last spread is drawn blank. The fourth page is layout 1 with an empty title,
        // so its body still starts 160 units down.
        books.Add(new Book()
        {
            uniqueId = 10,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Body text containing "\n" sequences keeps those line breaks when set on the
                    // widget, so paragraphs are spaced inside the 440-wide body area.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "The Home Owner's Manual",
                        "By Thom Thomasten, a proud home owner.\n\n\nHi, I'm Thom - the owner of an Imberthalian home - and if you're reading this, I bet you're one too!\n\nWell, even if you're not, one day you could be! Am I right?\n\nIn that case, this home owner's manual is exactly for you!"
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "HOUSES FOR SALE",
                        "In my travels across Imberthale, I've started seeing more new homes for sale than ever before!\n\nHouses are truly popping up everywhere these days - even in remote woodlands!\n\nThus according to the Lord-Mayor's new decree, all relevant information about a home for sale must promptly be found in a 'for sale' sign displayed in front of the house.\n\nSo if you're looking to buy, keep an eye out for those signs!"
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "FURNISHINGS",
                        "So we've all been there; you saved up enough gold to get that first dream home of yours, but now what? What does one do once one has a home?\n\nWell friend, don't you worry! I'm here to answer exactly that question for you.\n\nYou'll want to furnish your new home of course, so it actually feels like a home!\n\nWhen furnishing, only your imagination sets the boundaries for what you can do!"
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "",
                        "But really, it's best to follow conventional wisdom when it comes to interior design - 'creative' houses always look terrible, don't you agree?\n\nThere are many places to acquire furniture, but by far the most hassle free way is to visit a furniture shop, like Thom's very own furniture shop in Haywind - welcome!\n\nUnless of course you're cheap and prefer to craft your own furniture, but you're not one of those people, right?"
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "STORAGE",
                        "One of the best things about owning a home is that you finally have a place to store all those useless things you ever accumulated over the years!\n\nBut while you can just leave stuff lying around the floors, cluttered homes are the worst I say!\n\nInvesting into storage chests and closets is sound advice for any new home owner."
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "HOMECOMING",
                        "There's no place like home and that's especially true when you're returning home from long adventures.\n\nThe Hydrobor magi know this very well, which is why they've developed a spell scroll anyone can use to swiftly return home from literally anywhere!\n\nIf you're in the market for a scroll of homecoming, look for a merchant of magical curios, like the one in Haywind's mage district!"
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "FINAL WORDS",
                        "If you made it this far, then congratulations - you're a fully qualified home owner!\n\nFor any further home-owning advice, please visit Thom's Furniture shop in Haywind. I'm always happy to help any new home owners in any way I can.\n\nBut please also make sure to buy my furniture, should you actually visit."
                    }
                }
            }
        });
        #endregion

        #region Story Book 11
        // Type-2 book (14 frames, "Books/2/n" sprites) with a single layout-4 block and an empty
        // right page, the same shape as the other type-2 entries.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 11,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // One string only, which is all layout 4 reads.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "Bren,\n\nI don't care about what you think the girl can and cannot do. The plan is moving along as expected, nobody's asking questions. Nobody, except that girl. Get rid of her and report back to me.\n\n- Lord Blackshield."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 12
        // Sets actions to the same empty string Book already defaults to; OpenBook still passes
        // checks and actions to CBActions on every open.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 12,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            actions = "",
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 text; the empty right page that follows draws nothing.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "Smart inventor man has lot of valuable things in shop, would be shame if something happen to valuable things. Because yous smart, you understand you need to pay lots of gold to protect them valuable things. Bring gold to me in tavern this evening. Or maybe bad things happen to you and stuff.\n\n-Hubert"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 14
        // Added before uniqueId 13; lookups compare uniqueId rather than position, so the order
        // has no effect.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 14,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            actions = "",
            pages = new List<Page>()
            {
                new Page()
                {
                    // Single-block layout 4 page for a type-2 cover.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "Arren, my dear...\n\nI understand why you feel you must journey to the city, that your healing is needed there. Though I wish you'd stay with me - I fear the city has become increasingly dangerous of late - but I do understand.\n\nBut since you must go, there is a favor I would ask of you. Know how I blathered on about that legendary amulet that conveniently frees people from mind controlling curses? Look for more information plz."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 13
        // Both pages are layout 1; the second has an empty title, so its 160-high title band is
        // empty and its body starts 160 units down, level with the body on the left page.
        books.Add(new Book()
        {
            uniqueId = 13,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Title and body for the left page of the only spread; with two pages there
                    // are no navigation buttons.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Letter from Eloria to Arren",
                        "Arren, my dear...\n\nI understand why you feel you must journey to the city, that your healing is needed there. Though I wish you'd stay with me - I fear the city has become increasingly dangerous of late - I do understand.\n\nBut since you must go, there is a favor I would ask of you. It's regarding the gem I found on the Silvermirror Throne; I believe the old legends about the Amulet of Vesteris may be true.\n\nIf so, there may be a priceless artifact buried in the swamp."
                    }
                },
                new Page()
                {
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "",
                        "If the stories are of any indication, the amulet was capable of repelling all forms of possession and mind control.\n\nWhile you're in the city, would you search for more information? I expect extensive knowledge on the subject may be found at the Thornhill Library.\n\nWith love,\nEloria"
                    }
                },
            }
        });
        #endregion

        #region Story Book 15
        // Type-2 entry with a layout-4 page and an empty right page.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 15,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 block ending in an open "Signed:" line; the text is drawn exactly
                    // as stored.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "The signatory hereby agrees that they shall be procuring relics of historical importance for the benefit of Thornhill’s Regal Society for the Preservation of Imberthale’s History and Relics, and shall bear equal responsibility in the event that any accusations of potential misconduct should arise.\n\nSigned:"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 16
        // Same layout as the previous entry under its own uniqueId; only the stored text differs.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 16,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // One layout-4 string, drawn 30-point and centred.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "The signatory hereby agrees that they shall be procuring relics of historical importance for the benefit of Thornhill’s Regal Society for the Preservation of Imberthale’s History and Relics, and shall bear equal responsibility in the event that any accusations of potential misconduct should arise.\n\nSigned: Rothar Aercrest"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 17
        // Three pages, so buttons appear. Spreads are 0-1 and 2-3, where index 3 is blank; at left
        // page 2 the test 4 < 3 fails and Next does nothing.
        books.Add(new Book()
        {
            uniqueId = 17,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 with a title and a long body beginning 160 units below the top of
                    // the slot.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Gateguard's Logbook",
                        "This is a logbook recording individuals imprisoned and released here, though the pages reserved for ‘outgoing’ appear to have no entires. You flip to the last page of entries for those imprisoned:\n\nName\nTheodor Birch\nOffence\nConspiring against the ruling family, agitating public opinion\n\nName\nEmmaline Birch\nOffence\nConspiring against the ruling family"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                       "Name\nArthurus Brewer\nOffence\nConspiracy, attempted poisoning of members of the ruling family\n\nName\nFeron Argyle\nOffence\nVigilantism, murder, theft, acting against myriad laws decreed by the ruling family\n\nName\nRosalind Blaze\nOffence\nArson, destruction of the Lord's property\n\nName\nAlyssa Pondstone\nOffence\nWitchcraft, insulting the authority of the Warden of Greywall"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Name\nRobert Pondstone\nOffence\nAttempted breakout of an imprisoned criminal, acting in mockery of justice\n\nNo further entries are marked into the book, the rest of the pages remain eerily blank."
                    }
                },
            }
        });
        #endregion

        #region Story Book 18
        // Five pages: spreads 0-1, 2-3 and 4-5, the last with a blank right page (index 5).
        books.Add(new Book()
        {
            uniqueId = 18,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 title page; the remaining pages are plain layout 0 text.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Diary of Guard Drummonds",
                        "A guard of Greywall Dungeons named Drummonds wrote this diary. It’s been heavily tattered by time but parts of it are still legible. The following entries catch your eye:\n\n1st Entry:\n''…this mornin’ sir Warden strode in all furious-like. Word is he went down to the village to ask that pretty blond girl to marry him, what’s her name, Alice Quinton? Nah it don’t sound right, Aileen maybe...?\n\nAnyhow, me and the lads were like ‘she a bit too young for him, innit?’, but chief wants what he wants I guess. Don’t look like it went according to plan for the"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Warden though, but I didn’t dare make no inquiries about it…''\n\n2nd Entry:\n''…heard rumors that the Quinton girl, Alina, got married to some bloke called Robbie Pebblepond, or was it Cobblebond? Name’s kinda familiar, maybe I played with his brother when we was little. Or wait, no, that was Arvie Gravelton, I don’t know this Bond fella. Anyhow, the Warden was in a proper foul mood today, I reckon there’s a connection…''\n\n3rd Entry:\n''…out of nowhere sir Warden takes a bunch of the lads down to the village and next thing I know they’re dragging in that Pebblepond's woman in shackles. Say she’s been found guilty of witchery, say they got proof of her depravity and all that. Guessing the Warden dodged an arrow then seeing as not so long ago he"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "was lookin’ to marry the girl. Still, hard to imagine there being any of those witch types in our little village, but guess you never know when it comes to folk.\n\nTake my cousin Georgy for one, just found out the other day he’s been writing silliest things on parchments and callin’ it poetry! An’ here I didn’t even know he could write...!\n\nAnyhoo, Warden told the gate guard to book the girl in as ‘Alyssa’, now I told him I’m pretty sure her name’s Aileen but he gave me this nasty sorta look that made me not wanna argue about it…''\n\n4th Entry:\n''…what a mad night, I’d woken up and gone for a leak when all asudden I run into that fella Robin Pebblemate lurking in the corridors. Man rushes at me, tries to overwhelm me, but I pull me sword on him and that puts an end to that."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Guessing he wasn’t too happy about his wife bein’ locked up in here, trying to get her free somehow. Warden seemed ecstatic we’d caught him though, told us to lock him in the opposite cell to his dear wife…''\n\nFinal Entry:\n''...been hearing a lot of strange whisperin’ in me skull but tried to ignore it ‘cause me cousin came to visit and funny thing I couldn’t remember his name, Argy or Morgy or something like that, but I pulled me sword on him and that put an end to that, and me mate guard whatshisname asked if I’m mad, so then I pulled me sword on him and that put an end to that, but then as I remembered I had some guard duty to attend to so I went down to the dungeons and I needed the key but sarge was bein’ all weird about it and wouldn’t give it to me, so I pulled me sword on him and that put an end to"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "that, and I open the cells as I do and there was a prisoner as they are but I pulled me sword on him and that put an end to that, and I pulled me sword on her too and that put an end to that, and then I pulled me sword again and that put an end to that, and then I pulled me sword and that put an end to that too, and then I pulled me sword and that put an end to that, and then I pulled me sword and that put an end to that, and then I pulled me sword and that put an end to that, and then I…''\n\nHere the writing degenerates into unintelligible scribbles."
                    }
                },
            }
        });
        #endregion

        #region Story Book 19
        // Six pages: three full spreads, with Next stopping at left page 4.
        books.Add(new Book()
        {
            uniqueId = 19,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Title and body for layout 1; the next pages continue as plain text.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Diary of Guard Bod",
                        "A guard of Greywall Dungeons named Bod wrote this diary. It’s been heavily tattered by time but parts of it are still legible. The following entries catch your eye:\n\n1st Entry:\n'...it’s a dark place they set up here, doesn’t feel right at all. Said these dungeons are to house the most dangerous criminals of the realm, but I get the feeling our prisoners ain’t criminals at all...\n\nGot disciplined by our Warden the other day, told me he senses my weakness, how I’m too soft on the prisoners. Back’s still sore from the lashes. Resolved to make myself as small as possible, stay"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "out of his sight and hopefully mind too...''\n\n2nd Entry:\n''…the Warden certainly ain’t a man who likes to be told no. He ain’t a very kind man either. Had been raining hardoutside when he came in today, back from asking that village girl’s hand in marriage... unfortunately one of our prisoners was feeling cheeky, made a comparison of the Warden’s hair to the backside of a wet cat. On a good day the Warden’s quite sensitive about his bald spot, but today he had the prisoner out on the courtyard being ‘disciplined’ all day. Well... come evening, I had to bury the man. Guess we got the answer to how the marriage proposal went down…''\n\n3rd Entry:\n''…today the Warden gathered only his trusted men and took off on a"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "mysterious trip. Was very tight-lipped about where they were going, but I know better than to ask questions around here.\n\nBefore they left, they rounded up a bunch of the prisoners for transport, the kind I guess nobody’s gonna miss. Got a sinister feeling t’was the last we saw of those poor men…''\n\n4th Entry:\n''...the day’s gone entirely mad! Warden brought in that poor village girl Alyssa on charges of being a witch, and to think he wanted to marry her only months ago!\n\nBesides, I knew that lass when we were growing up, there is no way she’d be anything like they accuse her to be! But the Warden claims there’s proof; shoved a book into my hands when I protested, said she was found in possession of it."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Well the book is evil, alright – filled with grotesque diagrams and such – I shut it only after seeing the first page and never plan to open it again.\n\nBut there’s just no way it could belong to Alyssa! I mean I used to know her, for heaven’s sake! This just ain’t right, ain’t right at all...''\n\n5th Entry\n''…reckon the Warden’s resolved to torment that poor girl for eternity. Wish I could help her but I just don’t see what could be done about it. I still have that nasty book, got no idea what to do about that, everyone else seems to have already forgotten about it…''\n\n6th Entry\n''…tried speaking to the girl, offer some words of comfort, but she wouldn’t have any of it. Don’t really blame her, ain’t right what they did to her… not to"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "mention that business with her husband afterward, very foul… very foul indeed! Was forced to bury that man in the same place I buried so many others, by the large stone near the edge of the woods, hope his spirit finds some peace there…\n\n7th Entry:\n…good sign, the girl’s finally speaking to me again. She was asking about that evil book, had seen it handed to me when she was brought in by the Warden. Was pleading for me to show it to her, and aye it’s true I still carry it.\n\nBut I didn’t feel like it was a good idea, convinced as I am the book’s saturated with evil! I don’t think it can do anyone good to read it. She insists if she could examine it, there might be some proof it isn’t hers at all.\n\nI dunno... not sure what good it would do, would need someone other than the"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Warden to hear her case for starters. Not sure I can deny her, though, I mean what if it can help? She really doesn’t belong in this place…''\n\nFinal Entry:\n''...NO, NO, NO! SHOULD NOT HAVE GIVEN HER THE BOOK, SHOULD NOT HAVE GIVEN HER THE BOOK! TIS NOT A GOOD BOOK! TIS NOT GOOD FOR ANYONE TO READ! HIDE IT, MUST HIDE IT…!''"
                    }
                }
            }
        });
        #endregion

        #region Story Book 20
        // Six pages, three full spreads, default type-0 cover.
        books.Add(new Book()
        {
            uniqueId = 20,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 opening page followed by layout 0 pages.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Officer's Diary",
                        "This diary was written by a nameless officer of Greywall Dungeons. It’s been heavily tattered by time but parts of it are still legible. The following entries catch your eye:\n\n1st Entry:\n''...understand well how thing’s work around here and in general, so I’m glad Warden Spear took notice of my potential and promoted me to an officer.\n\nHeard people down at the village muttering under their breath, speaking ill of him. Well they’re idiots the whole lot of them! Smart men know to align themselves with strong leaders like Warden Spear."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "He’s the only real authority around here, appointed by Lord Goldbridge himself, and folk would do well to remember that...''\n\n2nd Entry:\n''...can see why Drawyn wants her, wouldn’t mind a taste of her myself. But the last thing any sane person wants is to touch something that belongs to Warden Spear. She was being reluctant when Warden asked for her hand – that was very stupid of her, doesn’t she understand? Drawyn’s a very powerful man, you don’t just deny him...''\n\n3rd Entry:\n''...told boss to just forget about that village wench, but he doesn’t seem to wanna let it go. News was she married some peasant bloke. Drawyn’s saying she’s done it to spite him, keeps saying how she’ll be real sorry…"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Doesn’t suit him dwelling on something like this if I’m being honest, hope he’ll find something else to distract him soon enough...''\n\n4th Entry:\n''…had told us to round up a number of prisoners rotting in the lowest level dungeons and get ready for travel. Wouldn’t say much about where we were going, gave a kind of cryptic answer about making more room for fresh prisoners…''\n\n5th Entry:\n''...this swamp’s making my skin crawl. First night camping here we lost a guard to a lizard creature who dragged him away. Then another got pulled into the depths of a pond by a slimy tentacle…\n\nWe reached the place where the Silvermirror Witches have made their ‘throne’, two cackling sisters came to"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "greet us. Boss handed our prisoners to them in exchange for something, not sure what exactly. I was stood well back, didn’t want any attention from those crazy crones.\n\nDealing with the witches ain’t exactly a good look, it can be grounds for treason, but I’m sure boss knows what he’s doing…''\n\n6th Entry:\n''...some of our guards been getting soft while we were away, now a lot of disciplining’s required to remind our ‘guests’ of the natural order around here. Warden Spear took us down to the village to arrest that girl he’d been obsessing over, accused her of witchcraft.\n\nWell it’s like I said, fool girl should’ve known to treat the Warden with proper respect…''"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "7th Entry:\n''...girl’s been screaming at us all day since that husband of hers had his last breath. I mean, trying to break someone out of Warden Spear’s prison? If you ask me, it’s just what you get, and anyone with real sense would’ve realized that.\n\nWarden kept him in a cell in full view of the girl with no food or water. At times he ordered us to pour a bucket onto the floor stones out in the corridor, resulted in proper wailing from the girl every time.\n\nFrankly I’m a bit tired of all this, wish Warden’d stop toying with her and just give her the same mercy he gave her husband. Had to tell that whimpering sack named Bod to take his body out to the usual place…''"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Final Entry:\n''...knew witchcraft after all?!?! Left her alone for a while, and I come back to some creepy magic ritual circle glowing on the floor! Woman’s nowhere to be seen, door to her cell still locked…\n\nThey’ll think it’s my fault, won't they? Warden will wanna punish me for letting the girl disappear. I can just feel it, I can HEAR IT! I can hear them whispering about me now, ceaseless whispers, letting me know things I didn’t before. What's that I hear...?\n\nAh, I should keep them to myself, their secrets, can’t let the others hear my whispers… I’ll spill their blood on the floor, it'll flow like water from those buckets. They won’t hear no whispers then...''"
                    }
                }
            }
        });
        #endregion

        #region Story Book 21
        // Carries an actions string. On every open, OpenBook passes this book's checks (here the
        // default empty string) to CheckCBChecks and, only if that returns true, hands this string
        // to ExecuteCBActions, so reopening the book runs it again.
        books.Add(new Book()
        {
            uniqueId = 21,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            actions = "SetVar=Q54JoruneDiaryKnowledge-1",
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 title and body; the following pages are plain text.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Diary of Jorune Drey Ryefeldt, Champion of the Dreamguard",
                        "\nJorune Drey Ryefeldt seems to have kept a diary of his adventures. The latest entries related to his investigations here catch your eye:\n\n1st Entry:\n''...convinced the Knight Commander to assign this task to me, though he was most concerned about the possibility it might end up being my last. Sir Bartholomus Fairspirit is a good man, he means well, but he forgets the day he recruited me in the first place – the day my dear wife Merissa died.\n\nNo doubt Sir Bartholomus is holding onto hope that I might yet retire, find"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "something else to give my life purpose, aside from chasing ghosts. Alas, I don’t think there is retiring for a man like me...''\n\n2nd Entry:\n''...arrived at the site and confirmed it’s crawling with undead. So far I’ve skirted the outer layers of the dungeons, but there isn’t much to be gleamed from the outside. The only way to get to the heart of the matter is to descend down into the dungeon’s depths.\n\nThere’s no saying what dangers may be lurking deeper within its shadows. It may indeed have been a mistake to not request young Emil Trevahn to accompany me on this journey.\n\nHowever, I wanted him to forge his own path instead of always trailing in my wake. And this is hardly the first time"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "I’ve cleared a crypt full of the awakened dead, though perhaps I’m beginning to be a bit old to carry out these feats on my own...''\n\n3rd Entry:\n''...the place is cursed, no question about it, though it’s unlike anything I’ve ever encountered before. Something is keeping the souls of the dead stuck here, preventing them from moving on to the Dream! At first I could scarcely believe it, but after conversing with multiple undead guards down here, it has become undeniable.\n\nTheir minds have certainly been driven insane, perhaps by time or perhaps by the curse itself, but through their mad ramblings I’ve become convinced these are not simple soulless undead! The possibility of true undead is often contemplated among our Order, but"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "never has it been witnessed. It is such a foul thing the thought of it makes my skin crawl…''\n\n4th Entry:\n''...made it all the way down into the heart of the dungeons and there, in the most secure cell, a ritual circle of utmost dark energies burnt onto the floor through magic. It remained completely unfazed by my incantations. Some highly advanced magic must be the cause of it and I need more time for study. Yet these damned undead are giving me no rest!\n\nOne of the ghosts here is different, a voice from the shadows. She has a way of getting in your head, started chattering about my departed wife Merissa. I mean how could she know about her?! Sometimes I hear her whispering right behind my ear but when I turn, there’s nothing there!"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "She may be at the core of what’s going on here... I just can’t wait to be rid of this place.''\n\nFinal Entry:\n''...and just like so it happened... I should’ve known, should’ve seen this coming. I was trying to talk to one of the undead for more information. For a moment he seemed almost lucid... then mid conversation he just loses it again, lunges at me out of nowhere.\n\nGot me pretty bad, I think... as I’m writing this, doesn’t seem like I’ll be making it out of here. Can barely hold my quill straight... Whoever finds this book, if they find it, should deliver it to the Knight Commander of the Dreamguard, and get out of this place as swiftly as possible, if they still can!\n\nNow, in my final moments, I can hear"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "that incessant whispering again, growing louder. The malicious ghost must be aware of what’s happening to me...\n\nNevermind that now, I’ll be joining my wife soon now enough, finally... but why is it so hard to remember her name? That’s right, Alyssa...''",
                    }
                },
            }
        });
        #endregion

        #region Story Book 22
        // Six pages, three full spreads, no book-level checks or actions.
        books.Add(new Book()
        {
            uniqueId = 22,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 title page; later pages use the default layout 0.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Diary of Drawyn Spear, Warden of Greywall",
                        "This diary was written by Drawyn Spear, the Warden of the Greywall Dungeons. It’s been heavily tattered by time but parts of it are still legible. The following entries catch your eye:\n\n1st Entry:\n''...have come to realize that a well-respected Warden should have a wife to match his stature and there is no better candidate than Alyssa Quinton.\n\nIt is no secret she is the most beautiful maiden in this otherwise dull land and there must be many who wish to secure her hand in marriage, therefore it is prudent I act swiftly, but I am certain she will feel honored…''"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "2nd Entry:\n''...laughed – she laughed when I proposed! Laughed at ME, how dare she?! Nobody laughs at Drawyn Spear, NO ONE! How she covered that insidious little smile of hers with her hand and apologized... as if believing that made it somehow better?!\n\nEveryone was standing witness, she turned me into a joke for the whole village – Drawyn Spear, a JOKE?! I’m going to make her regret that so, SO much. Next time she apologizes to me, I will see tears in her eyes...''\n\n3rd Entry:\n''...married Robert Stonepond, a nobody of a lumberjack over me, the Warden of Greywall. She mocks me, doesn’t she?\n\nWhat she’s really saying is that she thinks a filthy lumberjack is better than the Warden who's entrusted with great"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "power and responsibility by the Lord of Imberthale himself. Does she think me so stupid that I wouldn’t see through it?\n\nJust the other day, I entered the tavern and heard it full of laughter. Yet upon my entering, it died in an instant and I was greeted by silence instead. Why would that be, if not for that they were laughing at me?!\n\nI will wipe all their smiles, and most of all Alyssa Stonepond will come to regret her insolence! I have already made preparations…''\n\n4th Entry:\n''...accompanied only by my most loyal men, since dealings with the Silvermirror Witches aren’t looked upon most favorably. Even my patron, Lord Goldbridge, might not be best pleased, so it’s better to make sure no one ever hears of it."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Regardless, I got what I wanted... The witches demanded live test subjects for their experiments and luckily my dungeons are filled with recluses who are going to be missed by no one.\n\nIn exchange they promised a very authentic book of… let’s call it distasteful magical rituals. So full of glee were they when they handed me the book, telling me how they can’t wait to hear news of the impression it'll make.\n\nAs if I was foolish enough to employ their magic to any purpose. No... instead I’ll have one of my men hide it within Alyssa’s drawers, where I’ll conveniently find it when investigating ‘anonymous rumors of illegal witchcraft’…''\n\n5th Entry:\n''...would think she’d have learnt deference by now, instead she continues"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "to hurl insults at my face, but no matter.\n\nIt only calls for stricter measures of discipline, and last night provided me with just the right opportunity. One of the men caught that silly lumberjack, who calls himself Alyssa’s husband, in an effort to break her out of imprisonment.\n\nFor now they’re placed in opposite cells and I’ve ordered the man starved of food and water. Let's sprinkle in regular beatings and we’ll see if Alyssa changes her tone with me…''\n\n6th Entry:\n''...was told the lumberjack died before her eyes. Truthfully I wasn’t expecting him to be so weak, but it’s only appropriate. Still, I'd rather keep my distance for now.\n\nIn time I think she will come to her"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "senses. I’m considering offering her full pardon once she’s willing to apologize and submit to becoming my wife, as she should already have been…''\n\nFinal Entry:\n''...WHO DID I GIVE THAT SPELLBOOK TO?! WHEN I FIND THEM, I’LL FLAY THEM ALIVE! WHAT DID SHE DO WITH IT... WHAT THE *unintelligible* DID SHE DO?!\n\nTHE HALLS ARE RINGING, THEIR LAUGHTER IS EVERYWHERE... I CAN’T STOP HEARING THEIR LAUGHTER, WHY IS EVERYONE LAUGHING?!?! STOP LAUGHING, STOP! WHY WON’T THEY STOP?!...''"
                    }
                }
            }
        });
        #endregion

        #region Story Book 23
        // Type-2 entry with an actions string, executed at open time under the same check rule as
        // other books.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 23,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            actions = "SetVar=Q95HasReadContract-1",
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 single block; the empty right page follows.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "The undersigned agrees to acquire artifacts of historical significance for the advantage of Thornhill's Royal Society for the Conservation of Imberthale's History and Artifacts, and will share equal responsibility should any allegations of possible wrongdoing emerge.\n\nSigned:"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 24
        // Type-2 entry without actions; opening it runs CBActions with the default empty strings.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 24,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 single block.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "The party signing this document commits to collecting items of historical value for the benefit of Thornhill's Majestic Society for the Preservation of Imberthale's Historical and Artifact Heritage, and will assume shared liability in case any claims of potential misbehavior are brought forward.\n\nSigned:"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 25
        // Type-2 entry whose actions string matches the earlier contract entry's, so opening
        // either one hands the same string to ExecuteCBActions.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 25,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            actions = "SetVar=Q95HasReadContract-1",
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 single block.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "The undersigned agrees to acquire artifacts of historical significance for the advantage of Thornhill's Royal Society for the Conservation of Imberthale's History and Artifacts, and will share equal responsibility should any allegations of possible wrongdoing emerge.\n\nSigned: Rothar Aercrest"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 26
        // Type-2 entry with no actions of its own.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 26,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 single block.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "The party signing this document commits to collecting items of historical value for the benefit of Thornhill's Majestic Society for the Preservation of Imberthale's Historical and Artifact Heritage, and will assume shared liability in case any claims of potential misbehavior are brought forward.\n\nSigned: Rothar Aercrest"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 27
        // Type-2 single-sheet entry.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 27,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // The leading newline adds a blank line at the top of the centred 500 by 300
                    // block.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "\nAcquire a prison guard uniform from a sick prison guard's house, which is nestled between the Haywind cemetery and a gate leading to the northern parts of the city.\n\nBring plenty of beer (6) with which to ply the other guards in the dungeon.\n\nA pickaxe will be needed to break a weak spot on a wall, leading down to a sewage tunnel.\n\nA torch will no doubt be needed to light your way out of the tunnel."
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 28
        // Type-2 entry whose pages hold only empty strings.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 28,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 with an empty string: the text widget is still resized and
                    // repositioned, but shows nothing.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        ""
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion
        
        #region Story Book 29
        // Type-2 single-sheet entry.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 29,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 block; quoted lines are stored with doubled single quotes and drawn
                    // as written.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "\n''Deputy Rieler, stationed at militia camp west of the city.''\n\n''Depuity Ernsthart, stationed at a camp between the city harbor and Aurfield Village.''\n\n''Magi of the Hydrobor Circle, approach Emissary Varrange at wizard's tower, northeast within the city.''\n\n''Mercoss Mercenary Band, stationed at mountain pass southwest of the city.''"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 30
        // Three pages: spreads 0-1 and 2-3, with index 3 blank.
        books.Add(new Book()
        {
            uniqueId = 30,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 title and body; the body continues on the following layout 0 pages.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Letter to Lord Blackshield",
                        "This letter reveals a shocking correspondence between Lord Blackshield and Azzar Kheyn - the man who acts as a trusted advisor to the Mayor of Haywind. It contains the following message:\n\n''How fare thee, ‘Lord Blackshield’? I trust you’re comfortable in that little castle you’ve built for yourself, out in the woods? As for myself, I am growing increasingly tired of pandering to Haywind’s foolish mayor as his guest.''\n\n''I request that you move our plan along with increased haste. I have the mayor on the verge of cracking, now is the time to apply more pressure! Once I"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "send word that he's ready, you shall present the mayor with your terms for a truce – a tribute worthy to bring this land to its knees!''\n\n''As we approach this critical moment in our partnership, a piece of friendly advice: do not think of double crossing me. These people may now know you as the dreadful ‘Lord Blackshield’. But I know who you really are, Ratorz Kharkazar...''\n\n''A man defeated and exiled from the underworld of Razshaskov, I made you anew when I found you – don’t you forget that. I was the one who gave you the army you command. And just as easily I will have the power to unmake you, should you force my hand.''\n\n''Fear not, as my ally you will reap great rewards, as you shall remain the Bandit"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "Lord of this land. However, when it comes to Haywind’s tribute, it must all be delivered to me to aid a greater purpose.\n\nThe Hydrobor Magi and their friends in the city must suffer my vengeance, and I will allow nothing to impede it!''\n\n''Maintain your gaze east, to Amarien's Mountains, for soon I shall send an avalanche of havoc and fury that will roll down its slopes. It shall flood these lands in blood, and it shall be glorious...''\n\nYour friend,\nAzzar Kheyn"
                    }
                },
            }
        });
        #endregion

        #region Story Book 31
        // Three pages whose strings are all empty. The layout-1 first page still has two strings,
        // so both texts[0] and texts[1] exist and DrawPages draws empty widgets without error.
        books.Add(new Book()
        {
            uniqueId = 31,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Two empty strings keep both layout-1 indices valid.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "",
                        "",
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 32
        // Type-2 entry with a short layout-4 label.
        books.Add(new Book()
        {
            bookType = 2,
            uniqueId = 32,
            fontColor = new Color(61f/255f,57f/255f,39f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 4 block holding a short label, centred in the 500 by 300 box.
                    pageLayout = 4,
                    texts = new List<string>()
                    {
                        "Tally board"
                    }
                },
                new Page()
                {
                    texts = new List<string>()
                    {
                        "",
                    }
                },
            }
        });
        #endregion

        #region Story Book 33
        // bookType 1 (17 frames from "Books/1/n") and light grey text, 175/255 on each channel,
        // about 0.69.
        books.Add(new Book()
        {
            bookType = 1,
            uniqueId = 33,
            fontColor = new Color(175f/255f,175f/255f,175f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 title and body on the left page; the right page sets pageLayout 0
                    // explicitly, the same as the default.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Dragon Slayer's Confession",
                        "I, Ser Percival Cinderain, hailed as Vindracaur’s Bane, set these words in stone, to be buried alongside me in shame and darkness, in the faint hope that one day the truth may yet outlive the tale.\n\nI hereby confess that I indeed stood before Vindracaur, the Great Dragon, the Red Tempest, and mustered all my strength and all my resolve, and fought... and I failed.\n\nBattered and broken, I retreated, and my ever faithful companion – the wizard Merlinius – raised the wards and sealed the dragon within her mountain."
                    }
                },
                new Page()
                {
                    pageLayout = 0,
                    texts = new List<string>()
                    {
                        "Together, we allowed a lie to take root, for we feared that the realm might more certainly be doomed by sincerity.\n\nWe spread the tale of a false victory, for none may vaingloriously seek the Great Dragon, nor while overcome with folly, set her free. Yet the wards shall not hold forever, and the dragon remains eternal.\n\nIt is my final wish that the wards only hold until one day another rises, blessed with greater wisdom and strength than I, who shall reclaim my weapons and armor, and triumph in my stead.\n\nMay they be the one to finally quell the Red Tempest, and lay to rest my guilt."
                    }
                }
            }
        });
        #endregion

        #region Story Book 34
        // Has both checks and actions: OpenBook runs this chat-bubble action string only when
        // CheckCBChecks returns true for the checks string. Both strings are passed to CBActions
        // exactly as stored.
        books.Add(new Book()
        {
            bookType = 1,
            uniqueId = 34,
            fontColor = new Color(175f/255f,175f/255f,175f/255f),
            checks = "Var=Q121StatueCleric-0-0",
            actions = "PlayerChatBubble=It appears the statue is missing a piece - something the hero is meant to be holding...",
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 title and body; the second page is plain text in the same grey.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Maurel Gravelight - Shepherd of the Deadwillow Fields",
                        "\n''Though the dead raged and struck, he did not fight them. Bearing incense in his thurible and a prayer on his lips, he guided them to peace.''\n\n\nThe shrine appears to honor a Dreamguard Cleric, who enshrined himself in memory by laying to rest a nightmare at the Deadwillow Fields.\n\nAccording to the story told here, the fields had been the site of a battle so bitter that the fallen had refused to lie down for good."
                    }
                },
                new Page()
                {
                    pageLayout = 0,
                    texts = new List<string>()
                    {
                        "Instead they arose to continue their fight, until soon no one left on the field remained alive. Days turned to months, yet the eternal battle of the undead continued to rage.\n\nThe Dreamguard Order was summoned to bring peace to the dead. Thus the cleric Maurel Gravelight entered the fields to walk through the thick of battle, equipped not with weapons, but the soothing incence of his thurible.\n\nSpreading his incence and reciting prayers, he guided the spirits to rest, even as they delivered their stabs. But Maurel would not flinch!\n\nThough the wounds he suffered in the end proved mortal, he had not faltered until his task was complete, and the fields lay still once more.\n\n"
                    }
                },
            }
        });
        #endregion

        #region Story Book 35
        // Same check-then-act pattern as the previous entry, with a different checks string and
        // the same actions string.
        books.Add(new Book()
        {
            bookType = 1,
            uniqueId = 35,
            fontColor = new Color(175f/255f,175f/255f,175f/255f),
            checks = "Var=Q121StatueKnight-0-0",
            actions = "PlayerChatBubble=It appears the statue is missing a piece - something the hero is meant to be holding...",
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 title and body in light grey.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Ser William Fenmoor - Knight of the Stalk",
                        "''He chose to guard field, homestead and folk, instead of the stone dwelling of a cold lord.''\n\n''A humble hero, he bore the scars of his defiance with great dignity.''\n\n\nThe shrine appears to honor a humble knight, who enshrined himself in memory upon a time when his lands were besieged by raiders. According to the story told here, the tyrant lord had commanded all men to the protection of his castle, leaving the farmlands defenseless. "
                    }
                },
                new Page()
                {
                    pageLayout = 0,
                    texts = new List<string>()
                    {
                        "But his orders did not sit well with Ser William, himself the son of a farmer. Instead, he refused his lord and joined the farms in organizing a militia defense.\n\nThough successful in repelling the raiders, for his defiance, he suffered to be whipped by the tyrant. An act that quickly roiled the peasantry to the brink of rebellion!\n\nHowever, Ser William was swift in talking their tempers down, sparing the realm from further chaos and bloodshed."
                    }
                },
            }
        });
        #endregion

        #region Story Book 36
        // Same check-then-act pattern again, with its own checks string.
        books.Add(new Book()
        {
            bookType = 1,
            uniqueId = 36,
            fontColor = new Color(175f/255f,175f/255f,175f/255f),
            checks = "Var=Q121StatueMage-0-0",
            actions = "PlayerChatBubble=It appears the statue is missing a piece - something the hero is meant to be holding...",
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 title and body; the right page continues as plain text.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Cathryn Vheil - The Edge of Veracity",
                        "''When lies took living form and wore her likeness, her blade - imbued by spell - cleaved deceit asunder, and brought truth to light.''\n\n\nThe shrine appears to honor a spellblade sorceress, who enshrined herself in memory after exposing the plot of a malicious shapeshifting spirit.\n\nAccording to the story told here, the spirit creature had in secret murdered a king and assumed his likeness.\n\nImpersonating the king, the bloodthirsty spirit began to goad the"
                    }
                },
                new Page()
                {
                    pageLayout = 0,
                    texts = new List<string>()
                    {
                        "neighboring rulers, bent on driving the land to war. Intrigued by this sudden change, the sorceress decided to investigate, and saw through the creature's lies.\n\nConfronted by the sorceress, threatened to have its true form exposed, the evil spirit shifted to mimic the sorceress herself, thus the sorceress was forced to duel her mirror image!\n\nSoon no one was able to distinguish one from the other. But in the end, the original proved more true than the false copy, and the shapeshifter shattered to glass pieces as the sorceress' blade cleaved it."
                    }
                },
            }
        });
        #endregion

        #region Story Book 37
        // A single page. pages.Count is 1, so no navigation buttons are added, and DrawPages gets
        // a new empty Page for index 1, leaving the right side blank.
        books.Add(new Book()
        {
            bookType = 1,
            uniqueId = 37,
            fontColor = new Color(175f/255f,175f/255f,175f/255f),
            pages = new List<Page>()
            {
                new Page()
                {
                    // Layout 1 on the only page.
                    pageLayout = 1,
                    texts = new List<string>()
                    {
                        "Ser Percival Cinderain - The Bane of Vindracaur",
                        "''When fire scorched the land and smoke darkened the skies, he alone stood unbroken, and only by his resolve was the storm finally quelled.''\n\n''Hail, Ser Percival, the slayer of Vindracaur - the Red Tempest!''\n\nThe shrine appears to honor a knight turned dragon slayer, who along with his trusty wizard companion - Merlinius - freed Amarien's Foothills from the tyranny of a great dragon, Vindracaur."
                    }
                },
            }
        });
        #endregion
    }
	
	/// <summary>
	/// Selects a book as currentBook without building any UI, then creates and immediately destroys
	/// one image per cover frame, placed off to the left at zero size and parented to the current
	/// container. Sprite paths here are built from the id argument, whereas OpenBook and Update
	/// build them from bookType.
	/// </summary>
	public void PreloadBook(int id)
	{
		// Scans the whole list without stopping, so with duplicate ids the last match wins. If
		// nothing matches, currentBook keeps its previous value, and if that is null the loop
		// below throws NullReferenceException.
		for (int i = 0; i < books.Count;i++)
		{
            if (books[i].uniqueId == id)
            {
                currentBook = books[i];
            }
        }    
		
		// c runs from 1 to animationFrames - 1: with 17 frames that is 16 images, frames 1 to 16.
		// animationFrames is only filled in by OpenBook, so for a book never opened it is 0 and no
		// image is created.
		for (int c = 1; c < currentBook.animationFrames; c++)
        {
            // x = -5000 places the element far outside the 1000-wide cover, and Destroy is called
            // on it as soon as AddImage returns; the element is not kept.
            LUI.LUI_Core.instance.AddImage("Books/" + id + "/" + c, Position.center, Position.center, new Vector2(-5000, 0), new Vector2(0, 0), container).Destroy();
        }     
	}

    /// <summary>
    /// Maps a book type to the number of cover frames Update steps through: types 0 and 1 give 17,
    /// types 2 and 3 give 14, and any other value, negatives included, gives 1. With 1 frame the
    /// opening flip shows frame 1, and the next tick (2 &gt; 1) clamps back to 1 and draws, so the
    /// pages appear after two ticks.
    /// </summary>
    int GetAnimationFrames(int bookType)
    {
        if (bookType == 0)
        {
            return 17;
        }
        else if (bookType == 1)
        {
            return 17;
        }
        else if (bookType == 2)
        {
            return 14;
        } 
        else if (bookType == 3)
        {
            return 14;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Linear search returning the first book whose uniqueId matches, or null when none does, so
    /// callers must handle null. Unlike OpenBook and PreloadBook it changes neither currentBook nor
    /// any UI.
    /// </summary>
    public Book GetBook(int id)
    {
        for (int i = 0; i < books.Count; i++)
        {
            if (books[i].uniqueId == id)
            {
                return books[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Adapter for callers passing arguments as an object array. vars[0] must be a boxed int: the
    /// unboxing cast throws InvalidCastException for any other type, such as a boxed long or a
    /// string, NullReferenceException when the element is null, and an empty array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void OpenBook(object[] vars)
    {
        OpenBook((int)vars[0]);
    }

    /// <summary>
    /// Opens a book by id from scratch: removes any previous UI, resets to the first spread, builds
    /// the cover, buttons, page slots and labels for the matching book, blanks the slots and starts
    /// a forward flip. Page content only appears when that flip ends and Update calls DrawPages.
    /// Calling it while a book is already open just rebuilds everything for the new id.
    /// </summary>
    public void OpenBook(int id)
    {
        active = true;     
        // Destroying the old root first removes the previous book's cover, buttons and page
        // widgets, so repeated opens do not pile up UI.
        if (container != null)
        {
            container.Destroy();
        }
        // Frame 0, together with direction 1 set at the end, makes the first tick show frame 1;
        // page 0 puts the first two pages on the opening spread.
        currentAnimationFrame = 0;
        currentPage = 0;
        // New root for this opening; everything created below hangs off it or off the cover inside
        // it, so Close and the next OpenBook can remove it all with one Destroy.
        container = LUI.LUI_Core.instance.AddEmptyContainer("Books");

        // No break after a match: the whole list is scanned, and a duplicated id would build the
        // UI once per match, with the last match left as currentBook. If no id matches, nothing
        // here runs and ClearPages below works on whatever book and widgets a previous opening
        // left behind.
        for (int i = 0; i < books.Count; i++)
        {
            if (books[i].uniqueId == id)
            {
                currentBook = books[i];

                // The book-level action string runs only when its check string passes; both are
                // handed to CBActions as stored, the checks together with this component. This
                // happens on every open, before any page is drawn.
                if (CBActions.instance.CheckCBChecks(books[i].checks, this))
                {
                    CBActions.instance.ExecuteCBActions(books[i].actions);
                }

                // Opening sound id 485; page turns use 486 and Close uses 487.
                AudioHandler.instance.Play2DSound(485);
                // Recomputed on every open because Start never sets it; Update, PreviousPage and
                // later PreloadBook calls all read the value stored here on the shared Book.
                currentBook.animationFrames = GetAnimationFrames(currentBook.bookType);
                // An image loaded from "Invisible" covers the same 1000 by 1000 area and, with
                // raycastTarget on, receives pointer raycasts over the whole book area. It is
                // added before the cover, so the cover and its buttons sit above it.
                LUI.LUI_Core.instance.AddImage("Invisible", Position.center, Position.center, new Vector2(0, 0), new Vector2(1000, 1000), container).image.raycastTarget = true;
                // The cover starts on frame 1 of its type, "Books/<bookType>/1"; Update swaps the
                // sprite on this same element, and all page widgets, labels and buttons are
                // parented to it.
                currentBookImage = LUI.LUI_Core.instance.AddImage("Books/" + books[i].bookType + "/" + 1, Position.center, Position.center, new Vector2(0, 0), new Vector2(1000, 1000), container);
                
                // One spread shows two pages, so navigation buttons are only added for three or
                // more pages; with exactly two, the opening spread is the whole book.
                if (books[i].pages.Count > 2)
                {
                    // Both buttons sit 85 above the bottom edge, 75 either side of centre, Next on
                    // the right and Previous on the left. NextPage and PreviousPage do their own
                    // bounds checks, so the buttons stay visible at either end of the book and
                    // simply do nothing there.
                    LUI.LUI_Core.instance.AddButton("Next page", Position.bottomMiddle, Position.bottomMiddle, new Vector2(75f, 85f), new Vector2(100f, 40f), NextPage, null, currentBookImage);
                    LUI.LUI_Core.instance.AddButton("Previous page", Position.bottomMiddle, Position.bottomMiddle, new Vector2(-75f, 85f), new Vector2(100f, 40f), PreviousPage, null, currentBookImage);
                }
                // Close button in the top-right corner, 85 below the top edge, 40 by 40; it calls
                // Close directly.
                LUI.LUI_Core.instance.AddButton("button_close_frame", "", Position.topRight, Position.topRight, new Vector2(0f, -85f), new Vector2(40f, 40f), Close, null, currentBookImage);



                // Fresh slots for this opening, created after the cover so they are parented to
                // the new currentBookImage; argument 1 gives the left page and 2 the right.
                UIPage1 = MakeUIPage(1);
                UIPage2 = MakeUIPage(2);


                // Labels in the bottom corners, 100 above the edge; their initial "1" and "2" and
                // this fixed colour are replaced by ClearPages right after the loop.
                text_pagenumber1 = LUI.LUI_Core.AddText(30, TextAnchor.MiddleCenter, Position.bottomLeft, Position.bottomLeft, new Vector2(0, 100), new Vector2(80, 80), currentBookImage, "1");
                text_pagenumber1.SetTextColor(new Color(61f/255f,57f/255f,39f/255f));

                text_pagenumber2 = LUI.LUI_Core.AddText(30, TextAnchor.MiddleCenter, Position.bottomRight, Position.bottomRight, new Vector2(0, 100), new Vector2(80, 80), currentBookImage, "2");
                text_pagenumber2.SetTextColor(new Color(61f / 255f, 57f / 255f, 39f / 255f));

                // The same create-then-destroy pass as PreloadBook, but using the bookType paths
                // that Update will actually show; it covers frames 1 to animationFrames - 1, for
                // example 1 to 13 for a 14-frame type.
                for (int c = 1; c < currentBook.animationFrames; c++)
                {
                    LUI.LUI_Core.instance.AddImage("Books/" + books[i].bookType + "/" + c, Position.center, Position.center, new Vector2(0, 0), new Vector2(1000, 1000), container).Destroy();
                }
            }
        }
        // Blanks both slots and writes the page numbers and book colour before the flip starts, so
        // the spread stays empty while the cover animates. It dereferences the page-number labels
        // and currentBook, so an unknown id on the very first open throws here.
        ClearPages();

        // Starts the opening flip: Update counts frames up from 0 and calls DrawPages once the
        // counter passes the last frame.
        changingPage = true;
        changingDirection = 1;
    }

    /// <summary>
    /// Raised by Close with a one-element array holding the closed book's uniqueId as a boxed int.
    /// </summary>
    public event OnCloseUI OnClose;

    /// <summary>
    /// Destroys the root container with every widget under it, marks the book inactive, stops any
    /// running flip, plays sound 487 and notifies OnClose. The params array matches the object[]
    /// callback shape the page buttons use, so it can be passed straight to AddButton and also
    /// called with no arguments.
    /// </summary>
    public void Close(params object[] vars)
    {
        if (container != null)
        {
            container.Destroy();
        }
        active = false;
        // Without this, a flip still in progress would keep calling SetImage on currentBookImage,
        // which belonged to the container just destroyed.
        changingPage = false;
        AudioHandler.instance.Play2DSound(487);

        // Subscribers receive currentBook's id, so calling Close before any book has ever been
        // selected throws NullReferenceException here whenever OnClose has subscribers.
        if (OnClose != null)
        {
            OnClose.Invoke(new object[] { this.currentBook.uniqueId });
        }
    }

    /// <summary>
    /// Builds one page slot on the current cover: a 440 by 700 container, three text widgets and
    /// three empty images. Argument 1 places the container at x = 30 and any other value at x =
    /// 520, both 130 below the top, so the left page spans 30 to 470 and the right 520 to 960,
    /// leaving a 50-unit gutter between them.
    /// </summary>
    UIPage MakeUIPage(int page)
    {
        UIPage uipage = new UIPage();
        if (page == 1)
        {
            uipage.container = LUI.LUI_Core.instance.AddContainer("Page" + page, Position.topLeft, Position.topLeft, new Vector2(30, -130), new Vector2(440, 700), currentBookImage);
        }
        else
        {
            uipage.container = LUI.LUI_Core.instance.AddContainer("Page" + page, Position.topLeft, Position.topLeft, new Vector2(520, -130), new Vector2(440, 700), currentBookImage);
        }
        // Exactly three texts, all in the default brown at 26 points. They are created 400 by 600,
        // but ClearPages resizes them to 440 by 700 and recolours them before anything is drawn.
        for (int i = 0; i < 3; i++)
        {
            uipage.UITexts.Add(LUI.LUI_Core.AddText(new Color(61f / 255f, 57f / 255f, 39f / 255f), 26, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(400, 600), uipage.container, false, ""));
        }

        // Three images with no sprite and zero size; ClearPages gives them 400 by 400 at the top
        // middle. Layout 3 walks these three widgets and reads one Page.images entry for each.
        for (int i = 0; i < 3; i++)
        {
            LUI_Image newImage = LUI.LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, uipage.container);
            uipage.UIImages.Add(newImage);
        }

        return uipage;
    }

    /// <summary>
    /// Puts every widget in both slots back into a neutral state and writes the new page numbers.
    /// DrawPages only changes the properties its layout needs, so this reset must run before each
    /// redraw; otherwise a layout-1 title's 40-point size or a layout-2 offset would carry over to
    /// the next spread. Every caller runs it as a flip starts, which is why pages are blank during
    /// the animation.
    /// </summary>
    void ClearPages()
    {
        // Blanked first and rewritten at the end; both labels sit on the cover, not inside the
        // slots.
        text_pagenumber1.SetText("");
        text_pagenumber2.SetText("");
        foreach (UIPage uipage in new List<UIPage>() { UIPage1, UIPage2})
        {
            foreach (LUI_Text text in uipage.UITexts)
            {
                // Default text state: 26 points, top-left of the slot, filling the full 440 by 700
                // container, in the book's font colour; the grey books get 175/255 per channel
                // here, the others their brown.
                text.SetTextSize(26);
                text.SetPosition(0, 0);
                text.SetSize(440, 700);
                text.SetText("");
                text.SetTextColor(currentBook.fontColor);
                text.SetTextAnchor(TextAnchor.UpperLeft);
            }
            foreach (LUI_Image image in uipage.UIImages)
            {
                // Default image state: no sprite, 400 by 400, hanging from the top middle of the
                // slot. Layout 2 keeps this size, which is why it moves its text to y = -400.
                image.SetPosition(Vector2.zero);
                image.SetAnchor(Position.topMiddle);
                image.SetPivot(Position.topMiddle);
                image.SetSize(400, 400);
                image.SetImage(null);
            }
        }

        // The labels show the zero-based indices of the pages in the spread: left page 0 gives 0
        // and 1, left page 4 gives 4 and 5. The right label is written even when that page does
        // not exist.
        text_pagenumber1.SetText("" + currentPage);
        text_pagenumber2.SetText("" + (currentPage + 1));
        text_pagenumber1.SetTextColor(currentBook.fontColor);
        text_pagenumber2.SetTextColor(currentBook.fontColor);
    }

    /// <summary>
    /// Fills both slots from the current spread's two pages. GetPage returns a new empty Page for
    /// an index past the end, so a missing right page becomes layout 0 with no texts and draws
    /// nothing. It is called only from Update when a flip ends, after ClearPages has already reset
    /// every widget.
    /// </summary>
    void DrawPages()
    {
        Page page1 = currentBook.GetPage(currentPage);
        Page page2 = currentBook.GetPage(currentPage + 1);

        // Only references are copied: each slot's layout, texts and images now come straight from
        // the Page object.
        UIPage1.layout = page1.pageLayout;
        UIPage2.layout = page2.pageLayout;

        UIPage1.texts = page1.texts;
        UIPage2.texts = page2.texts;

        UIPage1.images = page1.images;
        UIPage2.images = page2.images;

        // Page-level checks and actions run every time the spread is drawn, left page first, so
        // turning back to a page or reopening the book runs them again. A blank page from GetPage
        // carries the default empty strings for both.
        if (CBActions.instance.CheckCBChecks(page1.checks, this))
        {
            CBActions.instance.ExecuteCBActions(page1.actions);
        }
        if (CBActions.instance.CheckCBChecks(page2.checks, this))
        {
            CBActions.instance.ExecuteCBActions(page2.actions);
        }

        foreach (UIPage uipage in new List<UIPage>() { UIPage1, UIPage2} )
        {
            // Layout 0, also the default for pages that set none, is plain text: texts[0] in the
            // first widget with the defaults from ClearPages. The Count check lets blank pages
            // through; the other layouts have no such check and need their entries present.
            if (uipage.layout == 0 && uipage.texts.Count > 0)
            {
                uipage.UITexts[0].SetText(uipage.texts[0]);
            }
            // Layout 1: title band and body. The title widget keeps its 440 width but its height
            // drops to 160, with 40-point centred text; the body widget starts at y = -160,
            // directly under the band. It needs texts.Count of at least 2, otherwise texts[1]
            // throws ArgumentOutOfRangeException.
            if (uipage.layout == 1)
            {
                uipage.UITexts[0].SetText(uipage.texts[0]);
                uipage.UITexts[0].SetTextSize(40);
                uipage.UITexts[0].SetTextAnchor(TextAnchor.MiddleCenter);
                uipage.UITexts[0].SetSize(uipage.UITexts[0].GetSize().x, 160);
                uipage.UITexts[1].SetText(uipage.texts[1]);
                uipage.UITexts[1].SetPosition(0, -160);
            }
            // Layout 2: one picture above text. The path is "Books/Images/" joined with images[0]
            // by string concatenation, so an int 0 gives "Books/Images/0" and "Book" gives
            // "Books/Images/Book". The image keeps its 400 by 400 size from ClearPages and the
            // text starts at y = -400, below it. It needs one image entry and one text.
            if (uipage.layout == 2)
            {
                uipage.UIImages[0].SetImage("Books/Images/" + uipage.images[0]);
                uipage.UIImages[0].SetPosition(0, 0);
                uipage.UITexts[0].SetText(uipage.texts[0]);
                uipage.UITexts[0].SetPosition(0, -400);
            }

            // Layout 3: text from the top with a row of three 145 by 145 pictures along the bottom
            // edge, 10 units up. The loop covers every image widget, three of them, reading
            // images[a] for each, so the Page must list at least three images. The x positions are
            // 0, 145 and 290, a row 435 wide inside the 440-wide slot.
            if (uipage.layout == 3)
            {
                int a = 0;
                foreach (LUI_Image image in uipage.UIImages)
                {
                    image.SetAnchor(Position.bottomLeft);
                    image.SetPivot(Position.bottomLeft);
                    image.SetSize(145, 145);
                    image.SetPosition(a * 145, 10);
                    image.SetImage("Books/Images/" + uipage.images[a]);
                    a++;
                }
                uipage.UITexts[0].SetText(uipage.texts[0]);
                uipage.UITexts[0].SetPosition(0, 0);
            }

            // Layout 4: one 30-point centred block in a 500 by 300 box, anchored to the slot's
            // middle-left and shifted 220 right. From the left slot at x = 30 on the cover, that
            // box covers x = 250 to 750, crossing the gutter into the right page's area; each
            // layout-4 page in this catalogue is followed by a right page holding one empty
            // string.
            if (uipage.layout == 4)
            {
                uipage.UITexts[0].SetText(uipage.texts[0]);
                uipage.UITexts[0].SetTextSize(30);
                uipage.UITexts[0].SetTextAnchor(TextAnchor.MiddleCenter);
                uipage.UITexts[0].SetAnchor(Position.middleLeft);
                uipage.UITexts[0].SetPivot(Position.middleLeft);
                uipage.UITexts[0].SetSize(500, 300);
                uipage.UITexts[0].SetPosition(220, 0);
            }
        }
    }

    /// <summary>
    /// Advances one spread when the next left page exists: the test currentPage + 2 &lt;
    /// pages.Count. With 5 pages, left page 2 moves to 4 (4 &lt; 5), and at 4 it stops (6 &lt; 5
    /// fails). It blanks the slots, restarts the forward flip and plays sound 486. A click during a
    /// running flip is accepted and restarts the animation.
    /// </summary>
    void NextPage(object[] vars)
    {
        if (currentPage + 2 < currentBook.pages.Count)
        {
            changingPage = true;
            changingDirection = 1;

            // Resetting to 0 makes the forward flip replay its full sequence from frame 1, even if
            // an earlier flip was cut off midway.
            currentAnimationFrame = 0;

            currentPage += 2;

            ClearPages();

            AudioHandler.instance.Play2DSound(486);
        }
    }

    /// <summary>
    /// Moves back one spread unless already on the first. currentPage starts at 0 and only changes
    /// by 2, so this check keeps it from going negative; GetPage does not guard against negative
    /// indices and pages[-2] would throw.
    /// </summary>
    void PreviousPage(object[] vars)
    {
        if (currentPage > 0)
        {
            changingPage = true;
            changingDirection = -1;
            
            currentPage -= 2;
            // A backward flip starts at the last frame: Update's first tick shows animationFrames
            // - 1 and counts down to 1, for example 16 down to 1 for a 17-frame type.
            currentAnimationFrame = currentBook.animationFrames;
            ClearPages();
            

            AudioHandler.instance.Play2DSound(486);
        }
    }

    /// <summary>
    /// Drives the flip animation. While changingPage is true, each tick moves currentAnimationFrame
    /// one step in changingDirection and shows "Books/&lt;bookType&gt;/&lt;frame&gt;" on the cover;
    /// between ticks it only counts the timer down. When the counter leaves its range it is clamped
    /// back, the flip stops and DrawPages fills the pages, in the same tick that shows the final
    /// frame.
    /// </summary>
    private void Update()
    {
        if (changingPage == true)
        {
            // Ticks never happen on two consecutive frames and are at least 0.03 s apart. At 60
            // fps, with deltaTime about 0.0167, the timer goes 0.03, 0.0133, -0.0033, so a tick
            // comes every third frame, about 0.05 s, and the 18-tick opening of a 17-frame book
            // takes roughly 0.9 s.
            if (animationUpdateTimer <= 0)
            {
                if (changingDirection == 1)
                {
                    currentAnimationFrame += 1;
                    // Forward trace with 17 frames: ticks show 1 through 17; the 18th tick raises
                    // the counter to 18, which exceeds the count, so it is set back to 17, the
                    // flip ends and the spread is drawn.
                    if (currentAnimationFrame > currentBook.animationFrames)
                    {
                        currentAnimationFrame = currentBook.animationFrames;
                        changingPage = false;
                        DrawPages();
                    }
                }
                else
                {
                    currentAnimationFrame -= 1;
                    // A backward flip ends on frame 1, not 0: with 17 frames the ticks show 16
                    // down to 1, and the next tick's 0 is clamped back to 1 before the pages are
                    // drawn.
                    if (currentAnimationFrame < 1)
                    {
                        currentAnimationFrame = 1;
                        changingPage = false;
                        DrawPages();
                    }
                }

                // Reloaded after every tick, including the last, so the next flip may wait up to
                // 0.03 s before its first tick.
                animationUpdateTimer = 0.03f;

                // Runs after the end-of-flip branch, so the last tick still shows the clamped
                // frame.
                currentBookImage.SetImage("Books/" + currentBook.bookType + "/" + currentAnimationFrame);
            }
            else
            {
                // Counts down in real time. When deltaTime exceeds 0.03 (below about 33 fps) a
                // tick comes every second frame, so low frame rates slow the animation without
                // skipping any sprite.
                animationUpdateTimer -= 1 * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Static description of one book. uniqueId is the lookup key; bookType picks both the cover
    /// sprite folder and, through GetAnimationFrames, the frame count; animationFrames is derived
    /// at open time; checks and actions are strings handed to CBActions when the book opens.
    /// </summary>
    public class Book
    {        
        public int uniqueId;
        public int bookType;
        /// <summary>
        /// Zero until OpenBook fills it from bookType; it lives on the shared Book object, so later
        /// PreloadBook calls for the same book see the value.
        /// </summary>
        public int animationFrames;
        public Color fontColor;
        public List<Page> pages = new List<Page>();

        /// <summary>
        /// Returns the page at the index, or a new blank Page when the index is at or past the end,
        /// so DrawPages can always ask for currentPage + 1. A negative index passes the Count test
        /// and makes the list indexer throw.
        /// </summary>
        public Page GetPage(int number)
        {
            if (pages.Count > number)
            {
                return pages[number];
            }
            else
            {
                return new Page();
            }
        }
        /// <summary>
        /// Default empty strings mean a book without checks or actions still passes "" to CBActions
        /// rather than null.
        /// </summary>
        public string checks = "";
        public string actions = "";
    }
    
    /// <summary>
    /// One side of a spread. pageLayout chooses how DrawPages arranges it: 0 plain text, 1 title
    /// and body, 2 one picture and text, 3 text and three pictures, 4 a centred block. images holds
    /// objects so entries can be ints or strings; they are only ever concatenated into a path.
    /// </summary>
    public class Page
    {
        public int pageLayout;
        public List<string> texts = new List<string>();
        public List<object> images = new List<object>();

        /// <summary>
        /// Executed by DrawPages every time this page is drawn, provided checks passes.
        /// </summary>
        public string actions = "";
        public string checks = "";
    }
}
