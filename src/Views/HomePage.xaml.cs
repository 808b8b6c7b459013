using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using MyExams.Behaviors;
using MyExams.Models;
using MyExams.Services;
using MyExams.ViewModels;

// Android-specific using statements for native focus control
#if ANDROID
using Android.Views;
#endif
using Shell = Microsoft.Maui.Controls.Shell;
using ShellContent = Microsoft.Maui.Controls.ShellContent;

namespace MyExams.Views;

public partial class HomePage : BaseAccessiblePage, IFocusCoordinatedPage
{
    #region Focus State
    
    /// <summary>
    /// Current focus index for keyboard navigation
    /// </summary>
    private int _currentFocusIndex = 0;
    
    /// <summary>
    /// Reference to the hamburger button for focus management
    /// </summary>
    private object? _hamburgerButton;

    /// <summary>
    /// Elements on this page that take part in keyboard focus navigation
    /// </summary>
    private List<Microsoft.Maui.Controls.View> _focusableElements = new List<Microsoft.Maui.Controls.View>();

    /// <summary>
    /// Helper class to wrap native hamburger button as MAUI element for focus management
    /// </summary>
    private class HamburgerButtonProxy : Microsoft.Maui.Controls.View
    {
        public object NativeButton { get; }
        
        public HamburgerButtonProxy(object nativeButton)
        {
            NativeButton = nativeButton;
        }
    }

    /// <summary>
    /// Gets the keyboard behavior from the ListView
    /// </summary>
    private ListViewKeyboardBehavior? KeyboardBehavior => HomepageListView?.Behaviors.OfType<ListViewKeyboardBehavior>().FirstOrDefault();
    
    #endregion

    /// <summary>
    /// Initializes a new instance of the HomePage class
    /// Sets up the MAUI interface and configures the view model for data binding
    /// </summary>
    public HomePage()
    {
        InitializeComponent();

        // Clear back button for main navigation page
        NavigationPage.SetHasBackButton(this, false);
        NavigationPage.SetHasNavigationBar(this, true);

        // Create and configure the view model for MVVM data binding
        var viewModel = ServiceHelper.GetService<HomeViewModel>();

        // Set the view model as the binding context for automatic data binding
        BindingContext = viewModel;
        
        // Set up font scale monitoring
        SetupFontScaleMonitoring();
    }

    #region Focus Management
    
    /// <summary>
    /// Override OnAppearing to ensure proper focus on HomePage load
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        
        // Set up focusable elements list
        BuildFocusableElementsList();
        
        // Set up keyboard handling
        SetupKeyboardHandling();
        
        // Update layout based on current font scale
        UpdateLayoutForFontScale();
        
        // Register with focus manager for focus coordination
        RegisterWithFocusManager();
    }
    
    /// <summary>
    /// Build the list of focusable elements on this page
    /// </summary>
    private void BuildFocusableElementsList()
    {
        _focusableElements.Clear();
        
        // Add HomepageListView if it exists
        if (HomepageListView != null)
        {
            _focusableElements.Add(HomepageListView);
        }
        
        // Find and add hamburger button from MainPage
        FindAndAddHamburgerButton();
    }
    
    /// <summary>
    /// Find and add the hamburger button to focus elements
    /// MAUI handles its native button association, so we just need to find the element
    /// </summary>
    private void FindAndAddHamburgerButton()
    {
        #if ANDROID
        try
        {
            
            // Get the Shell's native view group (root window)
            if (Microsoft.Maui.Controls.Shell.Current?.Handler?.PlatformView is Android.Views.ViewGroup shellRoot)
            {
                ExploreViewHierarchy(shellRoot, 0, "ShellRoot");
                
                // Try to find AndroidX Toolbar directly in hierarchy
                var toolbar = FindToolbarInViewGroup(shellRoot);
                
                // Also look for containers that might hold the navigation button (AppBarLayout, etc.)
                Android.Views.ViewGroup? toolbarContainer = null;
                if (toolbar != null)
                {
                    toolbarContainer = toolbar;
                }
                else
                {
                    // Look for AppBarLayout or similar containers
                    toolbarContainer = FindAppBarOrHeaderContainer(shellRoot);
                }
                
                if (toolbarContainer != null)
                {
                    ExploreViewHierarchy(toolbarContainer, 0, "Container");
                    
                    // Look for navigation button (hamburger) within toolbar or container
                    var nativeButton = FindNavigationButton(toolbarContainer);
                    if (nativeButton != null)
                    {
                        _hamburgerButton = nativeButton;
                        
                        // Create a proxy MAUI view to represent this native button
                        var buttonProxy = new HamburgerButtonProxy(nativeButton);
                        
                        _focusableElements.Add(buttonProxy);
                    }
                }
            }
        }
        catch (Exception ex)
        {
        }
        #endif
    }

    #if ANDROID
    /// <summary>
    /// Find AppBarLayout or similar header containers in the view hierarchy
    /// </summary>
    private Android.Views.ViewGroup? FindAppBarOrHeaderContainer(Android.Views.ViewGroup viewGroup)
    {
        if (viewGroup == null) return null;
        
        for (int i = 0; i < viewGroup.ChildCount; i++)
        {
            var child = viewGroup.GetChildAt(i);
            if (child != null)
            {
                var typeName = child.GetType().Name;
                
                // Look for AppBarLayout, HeaderView, or similar containers
                if (child is Android.Views.ViewGroup childGroup)
                {
                    if (typeName.Contains("AppBar") || 
                        typeName.Contains("Header") || 
                        typeName.Contains("Toolbar") ||
                        typeName.Contains("ActionBar"))
                    {
                        return childGroup;
                    }
                    
                    // Recursively search child containers
                    if (child is Android.Views.ViewGroup childViewGroup)
                    {
                        var found = FindAppBarOrHeaderContainer(childViewGroup);
                        if (found != null) return found;
                    }
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Systematically explore the ViewGroup hierarchy to find focusable elements
    /// </summary>
    private void ExploreViewHierarchy(Android.Views.ViewGroup viewGroup, int depth, string context)
    {
        if (viewGroup == null) return;
        
        var indent = new string(' ', depth * 2);
        
        // Limit depth to avoid excessive recursion
        if (depth >= 4) return;
        
        for (int i = 0; i < viewGroup.ChildCount; i++)
        {
            var child = viewGroup.GetChildAt(i);
            if (child != null)
            {
                var childInfo = $"[{child.GetType().Name}] F:{child.Focusable} E:{child.Enabled} V:{child.Visibility}";

                
                // Continue recursive exploration of nested ViewGroups
                if (child is Android.Views.ViewGroup childGroup)
                {
                    ExploreViewHierarchy(childGroup, depth + 1, $"Child[{i}]");
                }
            }
        }
    }
    #endif
    
    /// <summary>
    /// Find navigation button (hamburger) within a container
    /// </summary>
    #if ANDROID
    private Android.Views.View? FindNavigationButton(Android.Views.ViewGroup container)
    {
        try
        {
            // Search exhaustively through all view levels for hamburger/navigation button
            return FindNavigationButtonRecursive(container);
        }
        catch (Exception ex)
        {
        }
        
        return null;
    }
    
    /// <summary>
    /// Recursively search for navigation button in view hierarchy
    /// </summary>
    private Android.Views.View? FindNavigationButtonRecursive(Android.Views.ViewGroup viewGroup)
    {
        if (viewGroup == null) return null;
        
        
        // First pass - look for obvious focusable navigation buttons
        for (int i = 0; i < viewGroup.ChildCount; i++)
        {
            var child = viewGroup.GetChildAt(i);
            if (child != null)
            {
                var childTypeName = child.GetType().Name;
                
                // Look for navigation buttons - be more flexible about focusability
                if (child.Enabled && child.Visibility == Android.Views.ViewStates.Visible)
                {
                    // Navigation buttons - prioritize ImageButton (hamburger icons)
                    if ((childTypeName.Contains("ImageButton")) ||
                        (childTypeName.Contains("Button") && !childTypeName.Contains("ActionMenuView")))
                    {
                        return child;
                    }
                }
            }
        }
        
        // Second pass - deep dive into child containers
        for (int i = 0; i < viewGroup.ChildCount; i++)
        {
            var child = viewGroup.GetChildAt(i);
            if (child != null)
            {
                var childTypeName = child.GetType().Name;
                
                // Look for any navigation-like views that might be traditional buttons
                if (child.Enabled && child.Visibility == Android.Views.ViewStates.Visible)
                {
                    // Look for ImageView or other clickable elements that might be the navigation button
                    if (childTypeName.Contains("ImageView") || childTypeName.Contains("Icon") || 
                        childTypeName.Contains("Navigation") || childTypeName.Contains("Menu"))
                    {
                        
                        // ImageView elements are often clickable wrappers for navigation buttons
                        if (childTypeName.Contains("ImageView") && !child.Clickable && !child.Focusable)
                        {
                            // Try to make it focusable and find the actual clickable container
                            var parent = child.Parent as Android.Views.View;
                            for (int parentLevel = 0; parentLevel < 3 && parent != null; parentLevel++)
                            {
                                if (parent.Clickable || parent.Focusable)
                                {
                                    return parent;
                                }
                                parent = parent.Parent as Android.Views.View;
                            }
                            
                            // If no clickable parent found, make the ImageView itself focusable
                            child.Focusable = true;
                            child.FocusableInTouchMode = true;
                            child.Clickable = true;
                        }
                        
                        return child;
                    }
                }
                
                // Continue recursive search in child containers
                if (child is Android.Views.ViewGroup childGroup)
                {
                    var result = FindNavigationButtonRecursive(childGroup);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
        }
        
        return null;
    }
    #endif

    /// <summary>
    /// Re-evaluate the item layout whenever the page loads or changes size
    /// </summary>
    private void SetupFontScaleMonitoring()
    {
        Loaded += OnPageLoaded;
        SizeChanged += OnPageSizeChanged;
    }

    /// <summary>
    /// Update the layout once the page has loaded
    /// </summary>
    private void OnPageLoaded(object? sender, EventArgs e)
    {
        UpdateLayoutForFontScale();
    }

    /// <summary>
    /// Update the layout when the page size changes
    /// </summary>
    private void OnPageSizeChanged(object? sender, EventArgs e)
    {
        UpdateLayoutForFontScale();
    }
    
    /// <summary>
    /// Update layout properties based on font scale to ensure proper scaling
    /// </summary>
    private void UpdateLayoutForFontScale()
    {
        try
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Get the current system font scale
                    var testLabel = new Label { Style = Application.Current?.Resources["CardHeading"] as Style, Text = "Test" };
                    testLabel.Measure(double.PositiveInfinity, double.PositiveInfinity);
                    var currentFontSize = testLabel.FontSize;
                    #if ANDROID
                    // FontSize is the style's value; Android draws the text scaled by the font scale
                    currentFontSize *= Platform.CurrentActivity?.Resources?.Configuration?.FontScale ?? 1f;
                    #endif
                    
                    // Determine scale factor
                    var expectedBaseSize = DeviceInfo.Platform == DevicePlatform.iOS ? 22f : 18f;
                    var scaleFactor = currentFontSize / expectedBaseSize;
                    var isHighFontScale = scaleFactor > 1.3; // Consider > 130% as high font scale
                    
                // Force update the ListView item template to reflect new scaling
                if (HomepageListView != null)
                {
                    UpdateListViewItemLayout(isHighFontScale);
                }
                }
                catch (Exception ex)
                {
                    // Silently handle errors in font scale calculation
                }
            });
            
        }
        catch (Exception)
        {
            // Silently handle errors
        }
    }
    
    /// <summary>
    /// Update the ListView item layout based on font scale
    /// </summary>
    private void UpdateListViewItemLayout(bool useSingleColumn)
    {
        try
        {
            // Recreate the data template with new layout
            HomepageListView.ItemTemplate = CreateDynamicItemTemplate(useSingleColumn);
            
            // Force refresh by temporarily clearing and resetting ItemsSource
            var currentItemsSource = HomepageListView.ItemsSource;
            HomepageListView.ItemsSource = null;
            HomepageListView.ItemsSource = currentItemsSource;
        }
        catch (Exception ex)
        {
            // Silently handle errors
        }
    }
    
    /// <summary>
    /// Create dynamic item template based on font scale
    /// </summary>
    private DataTemplate CreateDynamicItemTemplate(bool useSingleColumn)
    {
        return new DataTemplate(() =>
        {       
            // Create base ViewCell
            var viewCell = new ViewCell();
            
            // Create Border that will contain our content
            var cellBorder = new Border
            {
                Margin = new Thickness(4),
                Padding = new Thickness(0),
                StrokeThickness = 3,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                {
                    CornerRadius = new CornerRadius(8)
                },
                BackgroundColor = Application.Current?.RequestedTheme == AppTheme.Dark 
                    ? Color.FromArgb("#283031") 
                    : Color.FromArgb("#FDFCF3"),
                Stroke = Colors.Transparent
            };

            // Create main content grid
            var mainGrid = new Grid
            {
                Padding = new Thickness(16, 16),
                Margin = new Thickness(0),
                RowSpacing = 12,
                ColumnSpacing = 16
            };

            // Layout based on font scale and available space
            if (useSingleColumn)
            {
                // Large font scale: single column layout
                mainGrid.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto }, // Text row
                    new RowDefinition { Height = GridLength.Auto }  // Image row
                };
                
                mainGrid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }
                };

                // Text content
                var textStack = CreateTextContent();
                Grid.SetRow(textStack, 0);
                Grid.SetColumn(textStack, 0);
                mainGrid.Children.Add(textStack);

                // Image below text
                var image = CreateImage();
                image.MaximumHeightRequest = 100;
                image.MaximumWidthRequest = 150;
                image.Margin = new Thickness(0, 8, 0, 0);
                Grid.SetRow(image, 1);
                Grid.SetColumn(image, 0);
                mainGrid.Children.Add(image);
            }
            else
            {
                // Normal font scale: side-by-side layout
                mainGrid.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto }
                };
                
                mainGrid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                };

                // Text content
                var textStack = CreateTextContent();
                Grid.SetRow(textStack, 0);
                Grid.SetColumn(textStack, 0);
                mainGrid.Children.Add(textStack);

                // Image
                var image = CreateImage();
                image.MaximumHeightRequest = 140;
                image.MaximumWidthRequest = 200;
                image.Margin = new Thickness(0);
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 1);
                mainGrid.Children.Add(image);
            }

            // Set the content
            cellBorder.Content = mainGrid;
            viewCell.View = cellBorder;

            // Bind AutomationProperties.Name to Title
            viewCell.SetBinding(AutomationProperties.NameProperty, "Title");

            return viewCell;
        });
    }

    /// <summary>
    /// Creates theme-aware text content for a ListView item
    /// </summary>
    private StackLayout CreateTextContent()
    {
        var textStack = new StackLayout
        {
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            VerticalOptions = LayoutOptions.Start,
            Spacing = 8
        };
        
        var titleLabel = new Label
        {
            Style = Application.Current?.Resources["CardHeading"] as Style,
            Margin = new Thickness(0)
        };
        titleLabel.SetBinding(Label.TextProperty, "Title");

        var contentLabel = new Label
        {
            Style = Application.Current?.Resources["CardContent"] as Style,
            Margin = new Thickness(0)
        };
        contentLabel.SetBinding(Label.TextProperty, "Content");

        textStack.Children.Add(titleLabel);
        textStack.Children.Add(contentLabel);
        
        return textStack;
    }

    /// <summary>
    /// Creates theme-aware image for a ListView item
    /// </summary>
    private Image CreateImage()
    {
        var image = new Image
        {
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start
        };
        image.SetBinding(Image.SourceProperty, "Image");
        image.SetBinding(SemanticProperties.DescriptionProperty, "Title");
        return image;
    }
    
    /// <summary>
    /// Set up keyboard handling on the page
    /// </summary>
    private void SetupKeyboardHandling()
    {
        // Remove any existing keyboard handlers from MainPage to avoid double handling
        RemoveExistingKeyboardHandlers();
        
        // Ensure the HomePage receives keyboard input properly; this runs at each appearance, so
        // the handler is removed first
        HandlerChanged -= OnPageHandlerChanged;
        HandlerChanged += OnPageHandlerChanged;
    }
    
    /// <summary>
    /// Remove keyboard handlers from other pages to prevent conflicts
    /// </summary>
    private void RemoveExistingKeyboardHandlers()
    {
        try
        {
            // Find and remove any keyboard handlers that might be set by MainPage
            #if ANDROID
            if (HomepageListView?.Handler?.PlatformView is Android.Views.View listView)
            {
                // Clear existing key press handlers to avoid conflicts
                // We'll set up our own clean handlers
            }
            #endif
        }
        catch (Exception)
        {
            // Silently handle errors in handler removal
        }
    }
    
    /// <summary>
    /// Set up keyboard handlers when the page handler is ready
    /// </summary>
    private void OnPageHandlerChanged(object? sender, EventArgs e)
    {
        #if ANDROID
        var nativeView = Handler?.PlatformView as Android.Views.View;
        if (nativeView != null)
        {
            nativeView.Focusable = true;
            nativeView.FocusableInTouchMode = true;
            nativeView.KeyPress -= OnPageKeyPress;
            nativeView.KeyPress += OnPageKeyPress;
        }
        #endif
    }
    
    /// <summary>
    /// Register HomePage with the Android focus manager for proper focus coordination
    /// </summary>
    private void RegisterWithFocusManager()
    {
        try
        {
            // Register this page and its focusable elements with the focus manager
            var focusManager = AndroidFocusManager.Instance;
            
            focusManager.RegisterCurrentPage(this);
            
            focusManager.RegisterPageElements(_focusableElements);
            
            // Register hamburger button as toolbar element
            if (_hamburgerButton != null)
            {
                focusManager.RegisterToolbarElement(_hamburgerButton);
            }
            
        }
        catch (Exception)
        {
        }
    }
    
    /// <summary>
    /// Find AndroidX Toolbar in view group hierarchy
    /// </summary>
    #if ANDROID
    private AndroidX.AppCompat.Widget.Toolbar? FindToolbarInViewGroup(Android.Views.ViewGroup viewGroup)
    {
        if (viewGroup == null) return null;
        
        for (int i = 0; i < viewGroup.ChildCount; i++)
        {
            var child = viewGroup.GetChildAt(i);
            if (child is AndroidX.AppCompat.Widget.Toolbar toolbar)
                return toolbar;
                
            if (child is Android.Views.ViewGroup childGroup)
            {
                var result = FindToolbarInViewGroup(childGroup);
                if (result != null) return result;
            }
        }
        return null;
    }
    #endif

    /// <summary>
    /// Focus can return to the toolbar from the main content.
    /// This is called to restore focus to the main content when returning from the toolbar
    /// </summary>
    public void OnFocusReturnFromToolbar()
    {
        try
        {
            _currentFocusIndex = 0; // Reset to first element
            
            // Focus first element using Android XML focus engine
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    UpdateVisualFocus();
                }
                catch (Exception ex)
                {
                }
            });
            
        }
        catch (Exception ex)
        {
        }
    }
    
    /// <summary>
    /// IFocusCoordinatedPage implementation: Focus the main content area
    /// Called by MainPage when focusing on main content
    /// </summary>
    public void FocusMainContent()
    {
        try
        {
            // Focus the primary element on this page
            if (_focusableElements.Count > 0)
            {
                _currentFocusIndex = 0;
                UpdateVisualFocus();
            }
        }
        catch (Exception ex)
        {
        }
    }
    #endregion
    
    #region Keyboard Mode Configuration
    
    /// <summary>
    /// Configure HomePage specific settings for keyboard navigation
    /// </summary>
    protected override void ConfigureForKeyboardMode(bool isKeyboardMode)
    {
        base.ConfigureForKeyboardMode(isKeyboardMode);
        
        // HomePage specific configuration
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (isKeyboardMode)
            {
                // Ensure HomepageListView gets focus when returning from toolbar
                _currentFocusIndex = 0;
                UpdateVisualFocus();
            }
            else
            {
                // Remove focus indicators when switching to touch mode
                foreach (var element in _focusableElements)
                {
                    RemoveVisualFocus(element);
                }
            }
            
            // Update keyboard behavior mode
            if (KeyboardBehavior != null)
            {
                KeyboardBehavior.IsKeyboardMode = isKeyboardMode;
            }
        });
    }
    #endregion


    private async void OnItemSelected(object? sender, SelectedItemChangedEventArgs args)
    {
        try
        {
            CrashLogger.LogMessage("HomePage OnItemSelected called", "HomePage");

            if (args.SelectedItem is not HomepageMenuItem item)
                return;

            CrashLogger.LogMessage($"Selected homepage item: {item.Title}", "HomePage");

            var firebase = ServiceHelper.GetService<FirebaseEventTracker>();

            if (item.id == HomepageMenuItem.Timetable)
            {
                firebase.SendEvent(FirebaseEvents.TIMETABLE_CLICKED_HOMEPAGE);
                CrashLogger.LogMessage("Navigating to Timetable from HomePage", "HomePage");
                if (Application.Current?.MainPage is AppShell mainPage)
                {
                    await mainPage.NavigateFromMenu((int)MenuItemType.Timetable);
                }
            }

            if (item.id == HomepageMenuItem.Guides)
            {
                firebase.SendEvent(FirebaseEvents.GUIDES_CLICKED_HOMEPAGE);
                CrashLogger.LogMessage("Navigating to Guides from HomePage", "HomePage");
                if (Application.Current?.MainPage is AppShell mainPage)
                {
                    await mainPage.NavigateFromMenu((int)MenuItemType.Guides);
                }
            }

            if (item.id == HomepageMenuItem.Export)
            {
                firebase.SendEvent(FirebaseEvents.EXPORT_CLICKED_HOMEPAGE);
                CrashLogger.LogMessage("Navigating to Export from HomePage", "HomePage");
                if (Application.Current?.MainPage is AppShell mainPage)
                {
                    await mainPage.NavigateFromMenu((int)MenuItemType.Export);
                }
            }

            HomepageListView.SelectedItem = null;
        }
        catch (Exception ex)
        {
            CrashLogger.LogError(ex, "HomePage.OnItemSelected");
        }
    }

    #region Keyboard Navigation

    #if ANDROID
    /// <summary>
    /// Handle key presses on the page while in keyboard mode
    /// </summary>
    private void OnPageKeyPress(object? sender, Android.Views.View.KeyEventArgs e)
    {
        if (!IsKeyboardMode)
        {
            return;
        }

        // Only the key-down acts, so a press moves focus once; its key-up passes on
        if (e.Event?.Action != Android.Views.KeyEventActions.Down)
        {
            e.Handled = false;
            return;
        }

        switch (e.KeyCode)
        {
            case Android.Views.Keycode.Tab:
                HandleTabNavigation(e);
                return;

            case Android.Views.Keycode.DpadUp:
            case Android.Views.Keycode.DpadDown:
                HandleArrowNavigation(e.KeyCode);
                e.Handled = true;
                return;

            case Android.Views.Keycode.DpadCenter:
            case Android.Views.Keycode.Space:
            case Android.Views.Keycode.Enter:
                HandleActivation();
                e.Handled = true;
                return;

            case Android.Views.Keycode.Menu:
            case Android.Views.Keycode.F10:
                // Let the system open menus
                e.Handled = false;
                return;

            case Android.Views.Keycode.M:
                // Let the system handle Ctrl+M
                if (e.Event?.IsCtrlPressed ?? false)
                {
                    e.Handled = false;
                    return;
                }
                break;

            case Android.Views.Keycode.Escape:
                e.Handled = false;
                return;
        }

        e.Handled = false;
    }

    /// <summary>
    /// Move focus between page elements with Tab and Shift+Tab
    /// </summary>
    private void HandleTabNavigation(Android.Views.View.KeyEventArgs e)
    {
        if (_focusableElements.Count == 0)
        {
            e.Handled = false;
            return;
        }

        // Leave Ctrl+Tab to the system
        if (e.Event?.IsCtrlPressed ?? false)
        {
            e.Handled = false;
            return;
        }

        if (e.Event?.IsShiftPressed ?? false)
        {
            // Shift+Tab moves backwards, wrapping to the last element
            _currentFocusIndex--;
            if (_currentFocusIndex < 0)
            {
                if (_focusableElements.Count > 1)
                {
                    _currentFocusIndex = _focusableElements.Count - 1;
                }
                else
                {
                    // The only element keeps focus, so Enter and Space still reach it
                    _currentFocusIndex = 0;
                    e.Handled = false;
                    return;
                }
            }
        }
        else
        {
            // Tab moves forwards; past the last element focus goes to the toolbar
            _currentFocusIndex++;
            if (_currentFocusIndex >= _focusableElements.Count)
            {
                if (TryTransitionToToolbar())
                {
                    e.Handled = true;
                    return;
                }
                _currentFocusIndex = 0;
            }
        }

        UpdateVisualFocus();
        e.Handled = true;
    }

    /// <summary>
    /// Hand focus over to the toolbar, clearing focus from this page's elements
    /// </summary>
    private bool TryTransitionToToolbar()
    {
        try
        {
            if (AndroidFocusManager.Instance.MoveFocusToToolbar())
            {
                foreach (var element in _focusableElements)
                {
                    RemoveVisualFocus(element);
                }
                return true;
            }
        }
        catch (Exception)
        {
        }
        return false;
    }
    
    /// <summary>
    /// Arrow navigation handler
    /// </summary>
    private void HandleArrowNavigation(Android.Views.Keycode keyCode)
    {
        // Check what element currently has focus
        var currentElement = GetCurrentFocusedElement();
        
        if (currentElement == HomepageListView)
        {
            // Focus is on ListView - handle arrow navigation within ListView
            HandleListViewArrowNavigation(keyCode);
        }
        else if (currentElement is HomePage.HamburgerButtonProxy)
        {
            _currentFocusIndex = 0; // Focus on ListView
            UpdateVisualFocus();
        }
        else
        {
            _currentFocusIndex = 0; // Focus on ListView
            UpdateVisualFocus();
        }
    }
    
    /// <summary>
    /// Handle up/down arrow navigation within the ListView
    /// </summary>
    private void HandleListViewArrowNavigation(Android.Views.Keycode keyCode)
    {
        if (KeyboardBehavior == null) return;
        
        switch (keyCode)
        {
            case Android.Views.Keycode.DpadUp:
                KeyboardBehavior.NavigateUp();
                break;
                
            case Android.Views.Keycode.DpadDown:
                KeyboardBehavior.NavigateDown();
                break;
        }
    }
    #endif
    
    /// <summary>
    /// Activation handler
    /// </summary>
    private void HandleActivation()
    {
        var currentElement = GetCurrentFocusedElement();
        
        if (currentElement == HomepageListView)
        {
            KeyboardBehavior?.SelectCurrentItem();
        }
        else if (currentElement is HomePage.HamburgerButtonProxy)
        {
            ActivateHamburgerButton();
        }
    }
    
    /// <summary>
    /// Hamburger button activation
    /// </summary>
    private void ActivateHamburgerButton()
    {
        try
        {
            if (Microsoft.Maui.Controls.Shell.Current != null)
            {
                // Use the native Shell flyout toggle
                Microsoft.Maui.Controls.Shell.Current.FlyoutIsPresented = true;
            }
        }
        catch (Exception ex)
        {
        }
    }
    
    /// <summary>
    /// Apply visual focus to native hamburger button using proper callback
    /// </summary>
    private void ApplyHamburgerButtonFocus(object nativeButton, bool hasFocus)
    {
        try
        {
            #if ANDROID
            if (nativeButton is Android.Views.View androidButton)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (hasFocus)
                    {
                        androidButton.RequestFocus();
                        androidButton.SetBackgroundColor(Android.Graphics.Color.LightBlue);
                    }
                    else
                    {
                        androidButton.ClearFocus();
                        androidButton.SetBackgroundColor(Android.Graphics.Color.Transparent);
                    }
                });
            }
            #endif
        }
        catch (Exception ex)
        {
        }
    }
    

    /// <summary>
    /// Get the currently focused element
    /// </summary>
    private Microsoft.Maui.Controls.View? GetCurrentFocusedElement()
    {
        if (_currentFocusIndex >= 0 && _currentFocusIndex < _focusableElements.Count)
        {
            return _focusableElements[_currentFocusIndex];
        }
        return null;
    }
    
    /// <summary>
    /// Update visual representation of focus using Android native focus (Android only)
    /// </summary>
    private void UpdateVisualFocus()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                // First, remove focus from ALL elements to ensure clean state
                foreach (var element in _focusableElements)
                {
                    RemoveVisualFocus(element);
                }
                
                // Set focus on the current element using Android native focus
                var currentElement = GetCurrentFocusedElement();
                if (currentElement != null)
                {
                    ApplyVisualFocus(currentElement);
                }
            }
            catch (Exception ex)
            {
            }
        });
    }
    
    /// <summary>
    /// Apply visual focus to an element using proper Android focus APIs (Android only)
    /// </summary>
    private void ApplyVisualFocus(Microsoft.Maui.Controls.View element)
    {
        if (element is ListView listView)
        {
            // Set focus on the Android native ListView using MAUI VisualElement API
            listView.Focus();

            // Update internal keyboard behavior state
            if (KeyboardBehavior != null)
            {
                KeyboardBehavior.IsKeyboardMode = true;
            }
        }
        else if (element is HomePage.HamburgerButtonProxy proxy)
        {
            // Apply focus to native hamburger button using proper callback
            ApplyHamburgerButtonFocus(proxy.NativeButton, hasFocus: true);
        }
    }
    
    /// <summary>
    /// Remove visual focus from an element (Android only)
    /// </summary>
    private void RemoveVisualFocus(Microsoft.Maui.Controls.View element)
    {
        if (element is ListView)
        {
            // DON'T clear Android focus - Android XML focus engine manages it
            // On touch back, state updates but XML engine restores listView focus
        }
        else if (element is HomePage.HamburgerButtonProxy proxy)
        {
            // Remove focus from native hamburger button using proper callback
            ApplyHamburgerButtonFocus(proxy.NativeButton, hasFocus: false);
        }
    }
    #endregion
}
