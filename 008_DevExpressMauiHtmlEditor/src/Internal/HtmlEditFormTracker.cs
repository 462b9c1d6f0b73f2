/*
 * Shows one editing form at a time for an HtmlEdit and tears it down when the form closes. Show
 * prefers a SafeKeyboardAreaView found among the editor's parents and falls back to a bottom
 * sheet. ShowInPage pushes a ContentPage and falls back to a bottom sheet when there is no
 * navigation stack. Each path builds its view through CreateFormContent, waits for the host to
 * close, and then calls OnClose to detach the view model and reset the editor's editing state.
 * CloseAsync closes whichever host is currently set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Controls.Internal;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using PlatformConfiguration = Microsoft.Maui.Controls.PlatformConfiguration;

namespace DevExpress.Maui.HtmlEditor.Internal; 
internal class HtmlEditFormTracker {
    /// <summary>
    /// Makes a CloseAsync call return at once while an earlier close is still awaiting.
    /// </summary>
    private bool isClosing;

    /// <summary>
    /// Holds one view per view-model type, so reopening the same kind of form reuses the view with
    /// the new view model as its BindingContext.
    /// </summary>
    private Dictionary<Type, View> FormCache { get; } = new Dictionary<Type, View>();

    public HtmlEditFormTracker(HtmlEdit owner, HtmlEditWebView webView) {
        Owner = owner;
        OwnerWebView = webView;
    }

    public HtmlEdit Owner { get; }
    public HtmlEditWebView OwnerWebView { get; }
    private SafeKeyboardAreaView CurrentDrawerView { get; set; }
    private BottomSheet CurrentBottomSheet { get; set; }
    private ContentPage CurrentPage { get; set; }
    private View CurrentFormContent { get; set; }

    public async Task Show(HtmlEditViewModelBase viewModel) {
        // A drawer left over from an earlier call has its content removed and its view model
        // detached before a new form is placed.
        if(CurrentDrawerView != null) {
            DisposeDrawerView(CurrentDrawerView);
        }
        if(CurrentDrawerView == null) {
            CurrentDrawerView = Owner.GetParents().FirstOrDefault(p => p is SafeKeyboardAreaView) as SafeKeyboardAreaView;
        }
        if(CurrentDrawerView != null) {
            // When the keyboard area sizes itself to the layout, the form is wrapped in a
            // ScrollView at creation.
            CurrentFormContent = CreateFormContent(viewModel, CurrentDrawerView.FitKeyboardAreaToContent == KeyboardAreaSizeMode.Layout);
            if(CurrentFormContent != null) {
                // Any mode other than None also wraps the content in a fresh ScrollView. With None
                // the form is placed as it is.
                View view = CurrentDrawerView.FitKeyboardAreaToContent != KeyboardAreaSizeMode.None
                    ? new ScrollView { Content = CurrentFormContent, BackgroundColor = Owner.ActualAppearance.FormBackgroundColor }
                    : CurrentFormContent;
                CurrentDrawerView.KeyboardAreaContent = view;
                view.BackgroundColor = Owner.ActualAppearance.FormBackgroundColor;
                // Waits for the drawer to open and then for it to close, so Show completes only
                // after the form is dismissed and the cleanup below has run.
                await CurrentDrawerView.ShowAsync();
                await CurrentDrawerView.WaitForCloseAsync();
                CurrentDrawerView.KeyboardAreaContent = null;
                CurrentDrawerView.IsOpened = false;
                CurrentDrawerView = null;
                OnClose(viewModel);
            }
        } else {
            await ShowInBottomSheet(viewModel);
        }
        return;
    }
    public async Task<bool> ShowInBottomSheet(HtmlEditViewModelBase viewModel) {
        // Returns false without showing anything when a sheet is already open or when the view
        // model has no form.
        if(CurrentBottomSheet != null) {
            return false;
        }
        CurrentBottomSheet = new BottomSheet { AllowedState = BottomSheetAllowedState.Opened } ;
        CurrentFormContent = CreateFormContent(viewModel);
        if(CurrentFormContent == null) {
            CurrentBottomSheet = null;
            return false;
        }
        CurrentBottomSheet.BackgroundColor = Owner.ActualAppearance.FormBackgroundColor;
        CurrentBottomSheet.Content = CurrentFormContent;
        CurrentBottomSheet.Show(BottomSheetState.Opened, Owner);
        await CurrentBottomSheet.WaitForCloseAsync();
        // The view model is read from the form's BindingContext before OnClose clears it.
        OnClose(CurrentFormContent?.BindingContext as HtmlEditViewModelBase);
        CurrentBottomSheet.Content = null;
        CurrentBottomSheet = null;
        // After the sheet closes, editor input is re-enabled and focus is restored.
        await Owner.EnableUserInputInternalAsync();
        await Owner.ResetFocus();
        return true;
    }
    public async Task<bool> ShowInPage(HtmlEditViewModelBase viewModel) {
        // With no navigation stack to push onto, the form falls back to a bottom sheet.
        if(Owner.Navigation == null || Owner.Navigation.NavigationStack.Count == 0) {
            return await ShowInBottomSheet(viewModel);
        }
        if(CurrentPage != null) {
            return false;
        }
        CurrentPage = new ContentPage();
        CurrentPage.BackgroundColor = Owner.ActualAppearance.PageBackgroundColor;
        CurrentPage.ToolbarItems.Clear();
        CurrentFormContent = CreateFormContent(viewModel);
        if(CurrentFormContent == null) {
            CurrentPage = null;
            return false;
        }
        var formInfo = GetCurrentFormInfo();
        // The title and an optional check toolbar button come from the form's IHtmlEditForm.
        // Custom title views are cleared so that the plain Title shows.
        if(formInfo != null) {
            NavigationPage.SetTitleView(CurrentPage, null);
            Shell.SetTitleView(CurrentPage, null); 
            CurrentPage.Title = formInfo.Title;
            if(formInfo.ApplyCommand != null) {
                CurrentPage.ToolbarItems.Add(new ToolbarItem {
                    IconImageSource = new FileImageSource { File = "dxre_check.png" },
                    Command = formInfo.ApplyCommand,
                });
            }
        }
        CurrentPage.Content = CurrentFormContent;
        // Editor input stays disabled while the page is up. The finally block re-enables it and
        // restores focus even if the push or the wait throws.
        await DisableUserInput();
        try {
            await Owner.Navigation.PushAsync(CurrentPage);
            // Puts Android soft input into resize mode so the keyboard shrinks the page rather
            // than covering the form.
            PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<PlatformConfiguration.Android>(), PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            await CurrentPage.WaitForCloseAsync();
            OnClose(CurrentFormContent?.BindingContext as HtmlEditViewModelBase);
            CurrentPage = null;
        } finally {
            await EnableUserInput();
            await Owner.ResetFocus();
        }
        return true;
    }
    public async Task CloseAsync(Action resetState = null) {
        if(isClosing) {
            return;
        }
        try {
            isClosing = true;
            // Closes every host that is currently set. The page host is popped from navigation
            // before input is re-enabled.
            if(CurrentDrawerView != null) {
                await Owner.EnableUserInputInternalAsync();
                await CurrentDrawerView.CloseAsync();
            }
            if(CurrentBottomSheet != null) {
                await Owner.EnableUserInputInternalAsync();
                await CurrentBottomSheet.CloseAsync();
                await Owner.ResetFocus();
            }
            if(CurrentPage != null) {
                await Owner.Navigation.PopAsync();
                await Owner.EnableUserInputInternalAsync();
                await Owner.ResetFocus();
            }
        } finally {
            isClosing = false;
        }
    }
    /// <summary>
    /// Clears the form's BindingContext and sets the view model's HtmlEdit to null, which runs its
    /// OnDetachHtmlEdit, then resets the editor's editing state. The cached view stays in FormCache
    /// and is rebound on its next use.
    /// </summary>
    private void OnClose(HtmlEditViewModelBase viewModel) {
        if(CurrentFormContent != null) {
            CurrentFormContent.BindingContext = null;
            CurrentFormContent = null;
        }
        if(viewModel != null) {
            viewModel.HtmlEdit = null;
        }
        Owner.ResetEditingStateCore();
    }
    private void DisposeDrawerView(SafeKeyboardAreaView drawerView) {
        if(drawerView == null) {
            return;
        }
        HtmlEditViewModelBase viewModel = CurrentFormContent?.BindingContext as HtmlEditViewModelBase;
        drawerView.KeyboardAreaContent = null;
        drawerView.IsOpened = false;
        drawerView = null;
        OnClose(viewModel);
    }
    private View CreateFormContent(HtmlEditViewModelBase viewModel, bool isWrapInScrollView = false) {
        // For example, a second HyperlinkSettingViewModel finds the HyperlinkSettingView cached by
        // the first call and only gets a new BindingContext. A view model of an unlisted type
        // yields null, and nothing is cached for it.
        if(!FormCache.TryGetValue(viewModel.GetType(), out var view)) {
            view = viewModel switch {
                TextFormatViewModel => new TextFormatView(),
                HyperlinkSettingViewModel => new HyperlinkSettingView(),
                FontFamilySettingsViewModel => new FontFamilySettingsForm(),
                AddImageViewModel => new AddImageView(),
                InsertTableViewModel => new InsertTableView(),
                _ => null
            };
            // Wrapping happens only at first creation, so a cached view stays wrapped or unwrapped
            // according to the flag passed that first time.
            if(view != null && !(view is ScrollView) && isWrapInScrollView) {
                view = new ScrollView { Content = view, BackgroundColor = Owner.ActualAppearance.FormBackgroundColor };
            }
            if(view != null) {
                FormCache.Add(viewModel.GetType(), view);
            }
        }
        if(view == null) {
            return null;
        }
        view.BindingContext = viewModel;
        view.VerticalOptions = LayoutOptions.Fill;
        return view;
    }
    private IHtmlEditForm GetCurrentFormInfo() {
        if(CurrentFormContent == null) {
            return null;
        }
        // A wrapped form is looked up inside its ScrollView.
        if(CurrentFormContent is ScrollView scrollViewContent) {
            if(scrollViewContent.Content is IHtmlEditForm scrollViewFormContent) {
                return scrollViewFormContent;
            }
        }
        return CurrentFormContent as IHtmlEditForm;
    }
    private async Task DisableUserInput() {
        await Owner.DisableUserInputInternalAsync();
    }
    private async Task EnableUserInput() {
        await Owner.EnableUserInputInternalAsync();
    }
}
