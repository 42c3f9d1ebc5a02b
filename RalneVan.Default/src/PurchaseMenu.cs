/*
 * Shows a modal confirmation window for a test in-app purchase and reports the user's choice to a
 * listener. CreatePurchaseMenu makes a hidden GameObject that is not saved, attaches this
 * component and hands it the product and listener. On the first OnGUI call the rectangles are
 * computed from the current screen size. Later OnGUI calls draw the window through DoWindow until
 * a button calls the listener and destroys the object.
 */
using RalneVan;
using RalneVan.Default;
using RalneVan.Default.IAP;
using RalneVan.IAP;
using UnityEngine;

internal class PurchaseMenu : MonoBehaviour
{
    private const int WindowId = 142284;
    private const string WindowTitle = "Confirm Test In-App Purchase";
    private IProduct _product;
    private IPurchaseMenuListener _listener;
    private bool _closed;
    private bool _inited;
    private Rect _windowRect;
    private Rect _titleRect;
    private Rect _labelRect;
    private Rect _buyRect;
    private Rect _cancelRect;

    public PurchaseMenu()
    {
    }

    public void Start()
    {
        Log.D("Purchase menu started");
    }

    public void OnGUI()
    {
        if (!_inited)
        {
            SetupRectAndStyle();
            // Layout is computed only once, so the window keeps the position it got from the
            // screen size at its first GUI pass, even if the screen is later resized.
            _inited = true;
        }
        // Destroy only takes effect at the end of the frame, so this flag stops the window from
        // being drawn again in GUI passes that still run before then.
        if (!_closed)
            GUI.ModalWindow(WindowId, _windowRect, DoWindow, "", GuiHelper.WindowStyle);
    }

    public static void CreatePurchaseMenu(IProduct product, IPurchaseMenuListener listener)
    {
        var gameObject = new GameObject("net.ralnevan.PurchaseMenu");
        gameObject.hideFlags = HideFlags.HideAndDontSave;
        var purchaseMenu = gameObject.AddComponent<PurchaseMenu>();
        // Start and OnGUI run only after this method returns, so _product and _listener are set
        // before DoWindow reads them.
        purchaseMenu.Init(product, listener);
    }

    private void Init(IProduct product, IPurchaseMenuListener listener)
    {
        _product = product;
        _listener = listener;
    }

    private void SetupRectAndStyle()
    {
        // On a 1920x1080 screen the center is (960, 540), so the window spans x 800 to 1120 and y
        // 440 to 640.
        _windowRect = new Rect { width = 320, height = 200, center = new Vector2(Screen.width / 2f, Screen.height / 2f) };

        // These rectangles are relative to the window's own origin. The title covers the whole
        // window, and its UpperCenter alignment keeps the text at the top.
        _titleRect = new Rect { width = _windowRect.width, height = _windowRect.height };
        // 288x180 centered at (160, 100), which gives an origin of (16, 10).
        _labelRect = new Rect
        {
            width = _windowRect.width * 0.9f,
            height = _windowRect.height * 0.9f,
            center = new Vector2(_windowRect.width/2, _windowRect.height/2)
        };
        // Each button is 156x48 and sits at y 150 in the bottom quarter. Cancel spans x 2 to 158
        // and Buy spans x 162 to 318, which leaves a 4 px gap between them.
        _cancelRect = new Rect
        {
            width = _windowRect.width/2-4,
            height = _windowRect.height/4-2,
            x = 2,
            y = _windowRect.height*3/4
        };
        _buyRect = new Rect
        {
            width = _windowRect.width/2-4,
            height = _windowRect.height/4-2,
            x = _windowRect.width/2+2,
            y = _windowRect.height*3/4
        };
    }

    private void DoWindow(int windowId)
    {
        //title
        GUI.Label(_titleRect, WindowTitle, GuiHelper.TitleStyle);

        //description
        var descriptionString = string.Format("Do you want to buy one {0} for {1}?", _product.Title, _product.LocalPrice);
        GUI.Label(_labelRect, descriptionString, GuiHelper.LabelStyle);

        //buttons

        if (GUI.Button(_cancelRect, "Cancel", GuiHelper.ButtonStyle))
        {
            // The listener is told before the window closes, so it still sees the same product
            // instance.
            _listener.PurchaseCancelled(_product);
            CloseWindow();
        }
        if (GUI.Button(_buyRect, "Buy", GuiHelper.ButtonStyle))
        {
            _listener.PurchaseSucceeded(_product);
            CloseWindow();
        }
    }

    private void CloseWindow()
    {
        _closed = true;
        Destroy(gameObject);
    }
}
