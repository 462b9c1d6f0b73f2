/*
 * Hosts an HTML editing surface, which is a web view driven through a client interop proxy, with
 * an optional toolbar docked below it. The formatting of the current selection is exposed as
 * two-way bindable properties. Setting one of these properties builds a TextFormatInfo and sends
 * it to the proxy. Client callbacks such as OnClientSelectionChanged write the values back through
 * SetValueFromRenderer under SetSelectionPropertiesLocker, the same locker the property callbacks
 * check. The web view, proxy and toolbar are created on first measure or arrange, which completes
 * WaitClientProxyTask. Nearly every operation awaits that task first, so calls made before layout
 * wait instead of reaching a null proxy.
 */
#nullable enable


using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Internal;
using DevExpress.Maui.HtmlEditor.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.Maui.HtmlEditor;
#nullable disable
[System.ComponentModel.DesignTimeVisibleAttribute(true)]
public sealed class HtmlEdit : DevExpress.Maui.Core.DXViewBase, DevExpress.Maui.Core.Internal.IAppearanceOwner
{

	static HtmlEdit()
	{
		// The registrar must exist before any property below is created, because every following
		// Create and CreateReadOnly call goes through it.
		BP = new DevExpress.Maui.Core.Internal.BPRegistrar<HtmlEdit>();
		// Changing the source cancels any load still running and starts a new one. The work
		// happens in OnHtmlSourceChanged.
		HtmlSourceProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlSource>(nameof(HtmlSource), defaultValue: null, changed: (x, ov, nv) => { x.OnHtmlSourceChanged(ov, nv); }, mode: BindingMode.TwoWay);
		SelectedTextForegroundProperty = BP.Create<Microsoft.Maui.Graphics.Color>(nameof(SelectedTextForeground), defaultValue: null, changed: (x, ov, nv) =>
		{
			// The constructor receives whether the new color is null, so clearing the foreground
			// sends a TextFormatInfo built from true with a null Color.
			x.UpdateTextFormat(new TextFormatInfo(nv == null) { Color = nv });
		}, mode: BindingMode.TwoWay);
		SelectedTextBackgroundProperty = BP.Create<Microsoft.Maui.Graphics.Color>(nameof(SelectedTextBackground), defaultValue: null, changed: (x, ov, nv) =>
		{
			x.UpdateTextFormat(new TextFormatInfo() { BackgroundColor = nv });
		}, mode: BindingMode.TwoWay);
		SelectedTextFontAttributesProperty = BP.Create<Microsoft.Maui.Controls.FontAttributes>(nameof(SelectedTextFontAttributes), defaultValue: Microsoft.Maui.Controls.FontAttributes.None, changed: (x, ov, nv) =>
		{
			// The flags are split into two booleans and both are always sent. For example, Bold
			// alone gives IsBold true and IsItalic false, so the client also clears italic.
			x.UpdateTextFormat(new TextFormatInfo() { IsBold = (nv & FontAttributes.Bold) != 0, IsItalic = (nv & FontAttributes.Italic) != 0 });
		}, mode: BindingMode.TwoWay);
		SelectedTextDecorationsProperty = BP.Create<Microsoft.Maui.TextDecorations>(nameof(SelectedTextDecorations), defaultValue: Microsoft.Maui.TextDecorations.None, changed: (x, ov, nv) =>
		{
			// Works the same way as the font attributes. Underline|Strikethrough sets both flags,
			// and None sends false for both.
			x.UpdateTextFormat(new TextFormatInfo() { IsUnderline = (nv & TextDecorations.Underline) != 0, IsStrikeout = (nv & TextDecorations.Strikethrough) != 0 });
		}, mode: BindingMode.TwoWay);
		SelectedTextHeadingLevelProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlHeadingLevel?>(nameof(SelectedTextHeadingLevel), defaultValue: null, changed: (x, ov, nv) => { x.UpdateTextFormat(new TextFormatInfo() { HeadingStyle = TextFormatInfo.FromHeadingStyleEnum(nv) }); }, mode: BindingMode.TwoWay);
		SelectedTextHorizontalAlignmentProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlTextHorizontalAlignment>(nameof(SelectedTextHorizontalAlignment), defaultValue: DevExpress.Maui.HtmlEditor.HtmlTextHorizontalAlignment.Left, changed: (x, ov, nv) => { x.UpdateTextFormat(new TextFormatInfo() { TextHorizontalAlignment = nv }); }, mode: BindingMode.TwoWay);
		SelectedTextFontFamilyProperty = BP.Create<string>(nameof(SelectedTextFontFamily), defaultValue: null, changed: (x, ov, nv) => { x.UpdateTextFormat(new TextFormatInfo() { FontFamily = nv }); }, mode: BindingMode.TwoWay);
		SelectedTextFontSizeProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlFontSize>(nameof(SelectedTextFontSize), defaultValue: HtmlFontSize.Empty, changed: (x, ov, nv) => { x.UpdateTextFormat(new TextFormatInfo() { FontSize = HtmlFontSizeConverter.ToString(nv) }); }, mode: BindingMode.TwoWay);
		SelectedTextListTypeProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlListType?>(nameof(SelectedTextListType), defaultValue: null, changed: (x, ov, nv) => { x.UpdateTextFormat(new TextFormatInfo() { ListType = nv }); }, mode: BindingMode.TwoWay);
		SelectedTextIndentProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlTextIndent>(nameof(SelectedTextIndent), defaultValue: DevExpress.Maui.HtmlEditor.HtmlTextIndent.None, changed: (x, ov, nv) => { x.UpdateTextFormat(new TextFormatInfo() { Indent = TextIndentHelper.FromEnum(nv) }); }, mode: BindingMode.TwoWay);
		SelectedTextLineHeightProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlLineHeight>(nameof(SelectedTextLineHeight), defaultValue: HtmlLineHeight.Empty, changed: (x, ov, nv) => { x.UpdateTextFormat(new TextFormatInfo() { LineHeight = LineHeightConverter.ToString(nv) }); }, mode: BindingMode.TwoWay);
		// The changed callback pushes the range to the client, unless the client is the one
		// writing it, and it raises SelectionChanged in both cases.
		SelectionRangeProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlSelectionRange>(nameof(SelectionRange), defaultValue: HtmlSelectionRange.Empty, changed: (x, ov, nv) => { x.UpdateSelection(ov, nv); }, mode: BindingMode.TwoWay);
		AllowUserInputProperty = BP.Create<bool>(nameof(AllowUserInput), defaultValue: true, changed: (x, o, v) => { x.UpdateAllowUserInput(v); }, mode: BindingMode.TwoWay);
		// The key is read-only and written only through SetEditingStateCore. Every change
		// recomputes whether the default toolbar is shown.
		ToolbarStatePropertyKey = BP.CreateReadOnly<DevExpress.Maui.HtmlEditor.ToolbarState>("ToolbarState", defaultValue: ToolbarState.Hidden, changed: (x, ov, nv) => x.UpdateDefaultToolbarVisibility());
		ToolbarStateProperty = ToolbarStatePropertyKey.BindableProperty;
		SelectedTextPropertyKey = BP.CreateReadOnly<string>("SelectedText");
		SelectedTextProperty = SelectedTextPropertyKey.BindableProperty;
		SelectedTextHyperlinkProperty = BP.Create<DevExpress.Maui.HtmlEditor.HtmlHyperlink>(nameof(SelectedTextHyperlink), defaultValue: null, changed: (x, ov, nv) => { x.UpdateHyperlink(ov, nv); }, mode: BindingMode.TwoWay);
		// Toggling ShowToolbar reattaches or detaches the toolbar's Owner and recomputes its
		// visibility.
		ShowToolbarProperty = BP.Create(nameof(ShowToolbar), defaultValue: false, changed: (x, _, _) => { x.UpdateDefaultToolbarVisibility(); }, mode: BindingMode.TwoWay);
		IsReadOnlyProperty = BP.Create(nameof(IsReadOnly), defaultValue: false, changed: (x, _, _) => { x.UpdateIsReadOnly(); }, mode: BindingMode.TwoWay);
		IsHtmlContentLoadedPropertyKey = BP.CreateReadOnly<bool>("IsHtmlContentLoaded");
		IsHtmlContentLoadedProperty = IsHtmlContentLoadedPropertyKey.BindableProperty;
		IsHtmlContentLoadingPropertyKey = BP.CreateReadOnly<bool>("IsHtmlContentLoading");
		IsHtmlContentLoadingProperty = IsHtmlContentLoadingPropertyKey.BindableProperty;
		// This size is the fallback that IncreaseFontSize and DecreaseFontSize step from when the
		// selection reports no explicit size, and it is sent to the client at initialization.
		DefaultFontSizeProperty = BP.Create(nameof(DefaultFontSize), defaultValue: new HtmlFontSize(13, HtmlSizeUnit.Pixels), mode: BindingMode.TwoWay);
		HandlersRegistrar.Init();
	}

	static readonly DevExpress.Maui.Core.Internal.BPRegistrar<HtmlEdit> BP;

	#region Properties
	public static readonly BindableProperty HtmlSourceProperty;
	[DXPublicProperty(nameof(HtmlSourceProperty))]
	public DevExpress.Maui.HtmlEditor.HtmlSource HtmlSource
	{
		get { return (HtmlSource)GetValue(HtmlSourceProperty); }
		set { SetValue(HtmlSourceProperty, value); }
	}

	/// <summary>
	/// Completed exactly once, in EnsureControlsCreated, after ClientProxy has been assigned.
	/// Awaiting WaitClientProxyTask therefore guarantees a non-null proxy.
	/// </summary>
	TaskCompletionSource WaitClientProxyTaskCompletionSource { get; } = new TaskCompletionSource();
	internal Task WaitClientProxyTask => WaitClientProxyTaskCompletionSource.Task;

	public static readonly BindableProperty SelectedTextForegroundProperty;
	[DXPublicProperty(nameof(SelectedTextForegroundProperty))]
	public Microsoft.Maui.Graphics.Color SelectedTextForeground
	{
		get { return (Microsoft.Maui.Graphics.Color)GetValue(SelectedTextForegroundProperty); }
		set { SetValue(SelectedTextForegroundProperty, value); }
	}

	public static readonly BindableProperty SelectedTextBackgroundProperty;
	[DXPublicProperty(nameof(SelectedTextBackgroundProperty))]
	public Microsoft.Maui.Graphics.Color SelectedTextBackground
	{
		get { return (Microsoft.Maui.Graphics.Color)GetValue(SelectedTextBackgroundProperty); }
		set { SetValue(SelectedTextBackgroundProperty, value); }
	}
	public static readonly BindableProperty SelectedTextFontAttributesProperty;
	[DXPublicProperty(nameof(SelectedTextFontAttributesProperty))]
	public Microsoft.Maui.Controls.FontAttributes SelectedTextFontAttributes
	{
		get { return (Microsoft.Maui.Controls.FontAttributes)GetValue(SelectedTextFontAttributesProperty); }
		set { SetValue(SelectedTextFontAttributesProperty, value); }
	}

	public static readonly BindableProperty SelectedTextDecorationsProperty;
	[DXPublicProperty(nameof(SelectedTextDecorationsProperty))]
	public Microsoft.Maui.TextDecorations SelectedTextDecorations
	{
		get { return (Microsoft.Maui.TextDecorations)GetValue(SelectedTextDecorationsProperty); }
		set { SetValue(SelectedTextDecorationsProperty, value); }
	}

	public static readonly BindableProperty SelectedTextHeadingLevelProperty;
	[DXPublicProperty(nameof(SelectedTextHeadingLevelProperty))]
	public DevExpress.Maui.HtmlEditor.HtmlHeadingLevel? SelectedTextHeadingLevel
	{
		get { return (DevExpress.Maui.HtmlEditor.HtmlHeadingLevel?)GetValue(SelectedTextHeadingLevelProperty); }
		set { SetValue(SelectedTextHeadingLevelProperty, value); }
	}

	public static readonly BindableProperty SelectedTextHorizontalAlignmentProperty;
	[DXPublicProperty(nameof(SelectedTextHorizontalAlignment))]
	public DevExpress.Maui.HtmlEditor.HtmlTextHorizontalAlignment SelectedTextHorizontalAlignment
	{
		get { return (DevExpress.Maui.HtmlEditor.HtmlTextHorizontalAlignment)GetValue(SelectedTextHorizontalAlignmentProperty); }
		set { SetValue(SelectedTextHorizontalAlignmentProperty, value); }
	}

	public static readonly BindableProperty SelectedTextFontFamilyProperty;
	[DXPublicProperty(nameof(SelectedTextFontFamilyProperty))]
	public string SelectedTextFontFamily
	{
		get { return (string)GetValue(SelectedTextFontFamilyProperty); }
		set { SetValue(SelectedTextFontFamilyProperty, value); }
	}

	public static readonly BindableProperty SelectedTextFontSizeProperty;
	[DXPublicProperty(nameof(SelectedTextFontSizeProperty))]
	public DevExpress.Maui.HtmlEditor.HtmlFontSize SelectedTextFontSize
	{
		get { return (DevExpress.Maui.HtmlEditor.HtmlFontSize)GetValue(SelectedTextFontSizeProperty); }
		set { SetValue(SelectedTextFontSizeProperty, value); }
	}

	public static readonly BindableProperty SelectedTextListTypeProperty;
	[DXPublicProperty(nameof(SelectedTextListTypeProperty))]
	public DevExpress.Maui.HtmlEditor.HtmlListType? SelectedTextListType
	{
		get { return (DevExpress.Maui.HtmlEditor.HtmlListType?)GetValue(SelectedTextListTypeProperty); }
		set { SetValue(SelectedTextListTypeProperty, value); }
	}

	public static readonly BindableProperty SelectedTextIndentProperty;
	[DXPublicProperty(nameof(SelectedTextIndentProperty))]
	public DevExpress.Maui.HtmlEditor.HtmlTextIndent SelectedTextIndent
	{
		get { return (DevExpress.Maui.HtmlEditor.HtmlTextIndent)GetValue(SelectedTextIndentProperty); }
		set { SetValue(SelectedTextIndentProperty, value); }
	}

	public static readonly BindableProperty SelectedTextLineHeightProperty;
	[DXPublicProperty(nameof(SelectedTextLineHeightProperty))]
	public DevExpress.Maui.HtmlEditor.HtmlLineHeight SelectedTextLineHeight
	{
		get { return (DevExpress.Maui.HtmlEditor.HtmlLineHeight)GetValue(SelectedTextLineHeightProperty); }
		set { SetValue(SelectedTextLineHeightProperty, value); }
	}
	public static readonly BindableProperty SelectionRangeProperty;
	[DXPublicProperty(nameof(SelectionRangeProperty))]
	public DevExpress.Maui.HtmlEditor.HtmlSelectionRange SelectionRange
	{
		get { return (DevExpress.Maui.HtmlEditor.HtmlSelectionRange)GetValue(SelectionRangeProperty); }
		set { SetValue(SelectionRangeProperty, value); }
	}

	public static readonly BindableProperty AllowUserInputProperty;
	[DXPublicProperty(nameof(AllowUserInputProperty))]
	public bool AllowUserInput
	{
		get { return (bool)GetValue(AllowUserInputProperty); }
		set { SetValue(AllowUserInputProperty, value); }
	}

	public static readonly BindableProperty IsHtmlContentLoadedProperty;
	/// <summary>
	/// The key lets only this class set the flag. Outside code can read and bind it but cannot
	/// assign it.
	/// </summary>
	internal static readonly BindablePropertyKey IsHtmlContentLoadedPropertyKey;
	[DXPublicProperty(nameof(IsHtmlContentLoadedProperty))]
	public bool IsHtmlContentLoaded
	{
		get { return (bool)GetValue(IsHtmlContentLoadedProperty); }
		private set { SetValue(IsHtmlContentLoadedPropertyKey, value); }
	}

	public static readonly BindableProperty IsHtmlContentLoadingProperty;
	internal static readonly BindablePropertyKey IsHtmlContentLoadingPropertyKey;
	[DXPublicProperty(nameof(IsHtmlContentLoadingProperty))]
	public bool IsHtmlContentLoading
	{
		get { return (bool)GetValue(IsHtmlContentLoadingProperty); }
		private set { SetValue(IsHtmlContentLoadingPropertyKey, value); }
	}

	internal static readonly BindablePropertyKey ToolbarStatePropertyKey;
	internal static readonly BindableProperty ToolbarStateProperty;
	internal DevExpress.Maui.HtmlEditor.ToolbarState ToolbarState
	{
		get { return (DevExpress.Maui.HtmlEditor.ToolbarState)base.GetValue(ToolbarStateProperty); }
		set { SetValue(ToolbarStatePropertyKey, value); }
	}

	internal static readonly BindablePropertyKey SelectedTextPropertyKey;
	public static readonly BindableProperty SelectedTextProperty;
	public string SelectedText
	{
		get { return (string)GetValue(SelectedTextProperty); }
	}

	public static readonly BindableProperty SelectedTextHyperlinkProperty;
	[DXPublicProperty(nameof(SelectedTextHyperlinkProperty))]
	public DevExpress.Maui.HtmlEditor.HtmlHyperlink SelectedTextHyperlink
	{
		get { return (HtmlHyperlink)base.GetValue(SelectedTextHyperlinkProperty); }
		set { SetValue(SelectedTextHyperlinkProperty, value); }
	}

	public static readonly BindableProperty ShowToolbarProperty;
	public bool ShowToolbar
	{
		get => (bool)GetValue(ShowToolbarProperty);
		set => SetValue(ShowToolbarProperty, value);
	}
	public static readonly BindableProperty IsReadOnlyProperty;
	public bool IsReadOnly
	{
		get => (bool)GetValue(IsReadOnlyProperty);
		set => SetValue(IsReadOnlyProperty, value);
	}

	internal static readonly BindableProperty DefaultFontSizeProperty;
	internal HtmlFontSize DefaultFontSize
	{
		get => (HtmlFontSize)GetValue(DefaultFontSizeProperty);
		set => SetValue(DefaultFontSizeProperty, value);
	}
	#endregion
	#region UI
	internal DevExpress.Maui.HtmlEditor.Internal.HtmlEditClientInteropProxy? ClientProxy { get; set; }


	internal DevExpress.Maui.HtmlEditor.Internal.HtmlEditFormTracker FormTracker { get; set; }
	/// <summary>
	/// Holds the input state last set by DisableUserInputInternalAsync or
	/// EnableUserInputInternalAsync.
	/// </summary>
	internal bool AllowUserInputInternal { get; private set; } = true;
	/// <summary>
	/// Used by SetEditingStateCore to wrap toolbar state writes.
	/// </summary>
	Locker SetEditingStateLocker { get; } = new Locker();

	internal HtmlEditToolbar? DefaultToolbar { get; set; }
	/// <summary>
	/// Shared by client-to-property writes and by the property callbacks that send to the client.
	/// The callbacks use DoLockedActionIfNotLocked with this locker, so values arriving from the
	/// client are not sent straight back.
	/// </summary>
	readonly Locker SetSelectionPropertiesLocker = new Locker();
	/// <summary>
	/// SetHtmlSourceAsync assigns HtmlSource inside this lock, so OnHtmlSourceChanged skips its own
	/// load and only one load runs per call.
	/// </summary>
	readonly Locker SetHtmlSourceAsyncLocker = new Locker();
	protected internal override bool UserInteractionEnabled
	{
		get { return true; }
	}

	internal DevExpress.Maui.HtmlEditor.Internal.HtmlEditWebView? HtmlEditWebView { get; set; }

	HtmlEditWebViewController? WebViewController { get; set; }
	#endregion
	#region Interfaces
	/// <summary>
	/// Reports loaded only when the proxy is ready, the web view exists and the web view itself has
	/// finished loading.
	/// </summary>
	bool DevExpress.Maui.Core.Internal.IAppearanceOwner.IsLoaded => (WaitClientProxyTask.IsCompleted && HtmlEditWebView is not null) && ((VisualElement)HtmlEditWebView).IsLoaded;
	void DevExpress.Maui.Core.Internal.IAppearanceOwner.OnAppearanceChanged(bool isThemeChanged)
	{
	}
	#endregion
	public HtmlEdit()
	{
		// Commands receive this instance and later read its state through UpdateState,
		// UpdateUndoRedoCommandState and UpdateReadOnlyState.
		Commands = new HtmlEditCommands(this);

		DisableLayout = true;

		ActualAppearance = new DevExpress.Maui.HtmlEditor.Internal.HtmlEditActualAppearance(this);
	}

	bool IsClientProxyReady => WaitClientProxyTask.IsCompleted;

	public HtmlEditCommands Commands { get; }

	internal DevExpress.Maui.HtmlEditor.Internal.HtmlEditActualAppearance ActualAppearance { get; }

	#region Methods
	async void InitClientSide()
	{
		// Passes the read-only flag, whether either this control or its web view has focus, and
		// the default font size.
		await ClientProxy.InitClientSide(IsReadOnly, IsFocused || HtmlEditWebView.IsFocused, DefaultFontSize);
	}
	public async Task<string> GetHtmlAsync(CancellationToken cancellationToken = default)
	{
		await WaitClientProxyTask;
		return await ClientProxy.GetHtmlAsync(cancellationToken);
	}
	public async Task<string> GetTextFormatAsync(CancellationToken cancellationToken = default)
	{
		await WaitClientProxyTask;
		return await ClientProxy.GetTextFormatAsync(cancellationToken);
	}
	public async Task SetHtmlSourceAsync(HtmlSource htmlSource, CancellationToken cancellationToken = default)
	{
		// Waiting for the proxy before assigning HtmlSource means the locked assignment below
		// cannot run ahead of control creation.
		await WaitClientProxyTask;
		// Inside the lock, OnHtmlSourceChanged still swaps logical children and cancels the
		// previous load, but it starts no load of its own.
		SetHtmlSourceAsyncLocker.DoLockedAction(() =>
		{
			HtmlSource = htmlSource;
		});
		// The load is awaited here with the caller's token, so the caller's task finishes when the
		// HTML has been handed to the client.
		await SetHtmlSourceCoreAsync(htmlSource, cancellationToken);
	}

	public async Task<HtmlImage> GetSelectedImageAsync()
	{
		await WaitClientProxyTask;
		return await ClientProxy.GetImageAsync();
	}
	public async Task InsertImageAsync(HtmlImage image)
	{
		await WaitClientProxyTask;
		await InsertImageCoreAsync(image.Source, image.Width, image.Height, image.ImageType);
	}
	public Task InsertImageAsync(ImageSource imageSource) => InsertImageAsync(imageSource, HtmlSize.Empty, HtmlSize.Empty);
	public async Task InsertImageAsync(ImageSource imageSource, HtmlSize width, HtmlSize height)
	{
		await WaitClientProxyTask;
		await InsertImageCoreAsync(imageSource, width, height);
	}
	/// <summary>
	/// Converts the image to what the proxy accepts. File images are sent as base64 with a type
	/// taken from the file path, URI images as their original string, and stream images as base64
	/// only when the caller supplies the type. Any other source is ignored.
	/// </summary>
	async Task InsertImageCoreAsync(ImageSource imageSource, HtmlSize width, HtmlSize height, HtmlImageType? expectedImageType = null)
	{
		await WaitClientProxyTask;

		if (imageSource is FileImageSource fi)
		{
			string filePath = fi.File;
			string stream = null;
			// A relative path is treated as a file packaged with the app. A rooted path is opened
			// directly from disk, with ReadWrite sharing so that a file another process holds open
			// can still be read.
			if (!System.IO.Path.IsPathRooted(filePath))
			{
				using (var fileStream = await FileSystem.Current.OpenAppPackageFileAsync(filePath))
				{
					stream = Convert.ToBase64String(await StreamHelper.ConvertStreamToByteArrayAsync(fileStream));
				}
			}
			else
			{
				using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
				{
					stream = Convert.ToBase64String(await StreamHelper.ConvertStreamToByteArrayAsync(fileStream));
				}
			}
			// An empty result, such as a zero-length file, inserts nothing.
			if (string.IsNullOrEmpty(stream))
			{
				return;
			}
			var imageExtention = ImageHelper.GetImageTypeFromFilePath(filePath);
			// The image goes in at the current SelectionRange. Width and height become strings,
			// and an empty HtmlSize is converted the same way.
			await ClientProxy.InsertImageAsync(stream, imageExtention, HtmlSizeConverter.ToString(width), HtmlSizeConverter.ToString(height), RangeInfoConvert.FromRange(SelectionRange));
		}
		else if (imageSource is UriImageSource us)
		{
			string uri = us.Uri.OriginalString;
			await ClientProxy.InsertImageAsync(uri, HtmlSizeConverter.ToString(width), HtmlSizeConverter.ToString(height), RangeInfoConvert.FromRange(SelectionRange));
		}
		else if (expectedImageType.HasValue)
		{
			if (imageSource is StreamImageSource ss)
			{
				string stream = Convert.ToBase64String(await StreamHelper.ConvertStreamToByteArrayAsync(await ss.Stream(CancellationToken.None)));
				await ClientProxy.InsertImageAsync(stream, expectedImageType.Value, HtmlSizeConverter.ToString(width), HtmlSizeConverter.ToString(height), RangeInfoConvert.FromRange(SelectionRange));
			}
		}
	}
	public async Task SetFontFamilyAsync(string value, HtmlSelectionRange? selectionRange)
	{
		await WaitClientProxyTask;
		await ClientProxy.SetFontFamilyAsync(value, RangeInfoConvert.FromRange(selectionRange));
	}

	internal async Task ToggleBulletList()
	{
		await WaitClientProxyTask;
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		// Toggle rule: Bullet becomes None, while any other value, including null or Ordered,
		// becomes Bullet.
		textFormatInfo.ListType = SelectedTextListType != HtmlListType.Bullet ? HtmlListType.Bullet : HtmlListType.None;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task ToggleOrderedList()
	{
		await WaitClientProxyTask;
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.ListType = SelectedTextListType != HtmlListType.Ordered ? HtmlListType.Ordered : HtmlListType.None;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}

	internal async Task IncreaseIndent()
	{
		await WaitClientProxyTask;
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		// The next indent step is computed from the selection's current indent. Only the Indent
		// field is set, so the client changes no other format.
		textFormatInfo.Indent = TextIndentHelper.IncreaseIndent(SelectedTextIndent);
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task DecreaseIndent()
	{
		await WaitClientProxyTask;
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.Indent = TextIndentHelper.DecreaseIndent(SelectedTextIndent);
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}

	internal async Task IncreaseFontSize()
	{
		await WaitClientProxyTask;
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		// When the selection has no explicit size, the step starts from DefaultFontSize, which is
		// 13 px unless changed, rather than from an empty value.
		if (SelectedTextFontSize.IsEmpty)
			textFormatInfo.FontSize = HtmlFontSizeConverter.ToString(FontSizeHelper.IncreaseFontSize(DefaultFontSize));
		else
			textFormatInfo.FontSize = HtmlFontSizeConverter.ToString(FontSizeHelper.IncreaseFontSize(SelectedTextFontSize));
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task DecreaseFontSize()
	{
		await WaitClientProxyTask;
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		if (SelectedTextFontSize.IsEmpty)
			textFormatInfo.FontSize = HtmlFontSizeConverter.ToString(FontSizeHelper.DecreaseFontSize(DefaultFontSize));
		else
			textFormatInfo.FontSize = HtmlFontSizeConverter.ToString(FontSizeHelper.DecreaseFontSize(SelectedTextFontSize));
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}

	internal async Task ToggleFontBold()
	{
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		// The toggle is based on the attribute value at call time, read before waiting for the
		// proxy. Bold present sends IsBold false, and bold absent sends true.
		textFormatInfo.IsBold = !SelectedTextFontAttributes.HasFlag(FontAttributes.Bold);
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task ToggleFontItalic()
	{
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.IsItalic = !SelectedTextFontAttributes.HasFlag(FontAttributes.Italic);
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task ToggleFontUnderline()
	{
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.IsUnderline = !SelectedTextDecorations.HasFlag(Microsoft.Maui.TextDecorations.Underline);
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task ToggleFontStrikethrough()
	{
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.IsStrikeout = !SelectedTextDecorations.HasFlag(Microsoft.Maui.TextDecorations.Strikethrough);
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task ToggleHeadingLevel(DevExpress.Maui.HtmlEditor.HtmlHeadingLevel level)
	{
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		// Choosing the heading level already applied returns the text to NormalText. Choosing a
		// different level applies it.
		HtmlHeadingLevel lvl = SelectedTextHeadingLevel == level ? HtmlHeadingLevel.NormalText : level;
		textFormatInfo.HeadingStyle = (int)lvl;
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task ToggleAlignment(HtmlTextHorizontalAlignment  alignment)
	{
		// Selecting the alignment that is already active sends nothing to the client. It only
		// raises PropertyChanged, so bound toolbar buttons refresh their checked state.
		if (SelectedTextHorizontalAlignment == alignment)
		{
			OnPropertyChanged(nameof(SelectedTextHorizontalAlignment));
			return;
		}
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.TextHorizontalAlignment = alignment;
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task SetForegroundColor(Microsoft.Maui.Graphics.Color color)
	{
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.Color = color;
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}
	internal async Task SetBackgroundColor(Microsoft.Maui.Graphics.Color color)
	{
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.BackgroundColor = color;
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}

	internal async Task SetLineHeightAsync(HtmlLineHeight lineHeight)
	{
		TextFormatInfo textFormatInfo = new TextFormatInfo();
		textFormatInfo.LineHeight = LineHeightConverter.ToString(lineHeight);
		await WaitClientProxyTask;
		await UpdateTextFormatCoreAsync(textFormatInfo);
	}

	internal async Task StopEditing()
	{
		await WaitClientProxyTask;
		// Both the control's focus and the view-level IsFocused flag are cleared before the client
		// is asked to drop its own focus.
		Unfocus();
		((IView)this).IsFocused = false;
		await ClientProxy?.UnfocusAsync();
	}

	internal async Task SetDefaultFontSizeAsync(HtmlFontSize fontSize)
	{
		await WaitClientProxyTask;
		await ClientProxy.SetDefaultFontSizeAsync(HtmlFontSizeConverter.ToString(fontSize));
	}

	public async Task InsertTableAsync(int rows, int columns)
	{
		await WaitClientProxyTask;
		await ClientProxy.InsertTableAsync(rows, columns);
	}
	internal async Task ExecuteTableOperationAsync(DevExpress.Maui.HtmlEditor.Internal.HtmlTableOperation operation)
	{
		await WaitClientProxyTask;
		await ClientProxy.ExecuteTableOperationAsync(operation);
	}
	internal async Task ShowTextSettings()
	{
		await WaitClientProxyTask;
		// The form tracker is created on first use and reused by all the Show methods.
		FormTracker ??= new HtmlEditFormTracker(this, HtmlEditWebView);
		var viewModel = new TextFormatViewModel()
		{
			HtmlEdit = this,
		};
		// The state is set first, and then further state changes are blocked while the form is
		// open. Selection callbacks fired during that time therefore cannot switch the toolbar
		// away.
		SetEditingStateCore(ToolbarState.TextFormatViewOpened);
		ToolbarStateChangeDisabled = true;
		try
		{
			await FormTracker.Show(viewModel);
		}
		finally
		{
			// Unblocking in finally keeps state changes possible even if the form throws.
			// ResetEditingState then recomputes the state from focus and the table context.
			ToolbarStateChangeDisabled = false;
		}
		await ResetEditingState();
	}
	internal async Task ShowInsertTableSettings()
	{
		await WaitClientProxyTask;
		FormTracker ??= new HtmlEditFormTracker(this, HtmlEditWebView);
		var viewModel = new InsertTableViewModel()
		{
			HtmlEdit = this,
		};

		SetEditingStateCore(ToolbarState.InsertTableViewOpened);
		ToolbarStateChangeDisabled = true;
		try
		{
			await FormTracker.Show(viewModel);
		}
		finally
		{
			ToolbarStateChangeDisabled = false;
		}

		await ResetEditingState();
	}
	internal async Task ShowFontFamilySettings()
	{
		await WaitClientProxyTask;
		FormTracker ??= new HtmlEditFormTracker(this, HtmlEditWebView);
		// Unlike the modal forms, this page-hosted picker does not block toolbar state changes and
		// does not reset the state afterwards.
		SetEditingStateCore(ToolbarState.FontFamilyPickerOpened);
		await FormTracker.ShowInPage(new FontFamilySettingsViewModel()
		{
			HtmlEdit = this,
		});
	}
	internal async Task ShowEmbedImageSettings()
	{
		await WaitClientProxyTask;
		FormTracker ??= new HtmlEditFormTracker(this, HtmlEditWebView);
		SetEditingStateCore(ToolbarState.EmbedImageViewOpened);
		ToolbarStateChangeDisabled = true;
		try
		{
			await FormTracker.Show(new AddImageViewModel() { HtmlEdit = this });
		}
		finally
		{
			ToolbarStateChangeDisabled = false;
		}
		await ResetEditingState();
	}

	internal async Task ShowPhotoPickerAsync()
	{
		await WaitClientProxyTask;
		// Opens the camera. A null result, meaning no photo was taken, returns without inserting
		// anything.
		var picked = await MediaPicker.CapturePhotoAsync();
		if (picked == null)
		{
			return;
		}
		// A rooted path is inserted through the string-to-ImageSource conversion, which yields a
		// file source. Otherwise the photo is read as a stream and inserted at 100% width and
		// height, with its type taken from the file name.
		if (System.IO.Path.IsPathRooted(picked.FullPath))
		{
			await InsertImageAsync(picked.FullPath);
			return;
		}
		else
		{
			System.IO.Stream stream = await picked.OpenReadAsync();
			HtmlImage image = new HtmlImage(ImageHelper.GetImageTypeFromFilePath(picked.FullPath), ImageSource.FromStream(() => stream), new HtmlSize(100, HtmlSizeUnit.Percent), new HtmlSize(100, HtmlSizeUnit.Percent));
			await InsertImageAsync(image);
			stream.Dispose();
		}
		await ResetFocus();
		await ResetEditingState();
	}

	internal async Task ShowImagePickerAsync()
	{
		await WaitClientProxyTask;
		// Input is blocked and editing stopped before the picker opens, then re-enabled once it
		// closes, whether or not a photo was picked.
		await UpdateAllowUserInput(false);
		await StopEditing();
		var picked = await MediaPicker.PickPhotoAsync();
		await UpdateAllowUserInput(true);
		if (picked != null)
		{
			await InsertImageAsync(picked.FullPath);
		}
		await ResetFocus();
	}

	internal async Task ShowLinkSettings()
	{
		await WaitClientProxyTask;
		FormTracker ??= new HtmlEditFormTracker(this, HtmlEditWebView);
		// The state is set only after ShowInPage completes, which is the reverse of the other Show
		// methods.
		await FormTracker.ShowInPage(new HyperlinkSettingViewModel()
		{
			HtmlEdit = this,
		});
		SetEditingStateCore(ToolbarState.HyperlinkSettingViewOpened);
	}
	internal async Task SetHyperlinkAsync(HtmlHyperlink? hyperlink, HtmlSelectionRange? range = null)
	{
		await WaitClientProxyTask;
		HyperlinkInfo hyperlinkInfo = new HyperlinkInfo()
		{
			Text = hyperlink?.Text,
			Url = hyperlink?.Url
		};
		// The explicit range wins. Otherwise the hyperlink's own Range is used, and when both are
		// null, a null range is converted.
		await ClientProxy.SetHyperlinkAsync(hyperlinkInfo, RangeInfoConvert.FromRange(range ?? hyperlink?.Range));
	}
	/// <summary>
	/// Runs only for changes that do not come from the client. A null value removes the link at the
	/// old hyperlink's range, and any other value applies the new text and URL.
	/// </summary>
	void UpdateHyperlink(HtmlHyperlink? oldHyperLink, HtmlHyperlink? hyperlink)
		=> SetSelectionPropertiesLocker.DoLockedActionIfNotLocked(() =>
		{
			if (hyperlink == null)
				ClientProxy.ClearHyperlinkAsync(RangeInfoConvert.FromRange(oldHyperLink?.Range));
			else
				SetHyperlinkAsync(hyperlink);
		});

	internal async Task SetEditingState(ToolbarState state)
	{
		await WaitClientProxyTask;
		SetEditingStateCore(state);
	}
	bool ToolbarStateChangeDisabled { get; set; }
	/// <summary>
	/// The second delegate writes ToolbarState unless ToolbarStateChangeDisabled is set, in which
	/// case the requested state is dropped.
	/// </summary>
	void SetEditingStateCore(ToolbarState state, Action? action = null)
	{
		SetEditingStateLocker.DoLockedAction(() =>
		{
			action?.Invoke();
		}, () =>
		{
			if (ToolbarStateChangeDisabled)
				return;
			MauiReflection.Element.SetValueFromRenderer(this, ToolbarStatePropertyKey, state);
		});
	}
	internal async Task ResetEditingState()
	{
		await WaitClientProxyTask;
		// With a form tracker, the state is recomputed now and passed as a callback to CloseAsync,
		// so it can be recomputed again once the form has closed.
		if (FormTracker != null)
		{
			ResetEditingStateCore();
			await FormTracker.CloseAsync(ResetEditingStateCore);
		}
		else
		{
			ResetEditingStateCore();
		}
	}
	internal void ResetEditingStateCore()
	{
		// Priority order: without focus the toolbar is Hidden. When DeleteTable can execute, the
		// table picker state is used. Otherwise the state is Default.
		if (!IsFocused)
		{
			SetEditingStateCore(ToolbarState.Hidden);
			return;
		}
		if (Commands.DeleteTable.CanExecute())
		{
			SetEditingStateCore(ToolbarState.TablePickerOpened);
			return;
		}
		SetEditingStateCore(ToolbarState.Default);
	}
	public async Task SetSelectionRangeAsync(HtmlSelectionRange selection)
	{
		await WaitClientProxyTask;
		await ClientProxy.SetSelectionAsync(RangeInfoConvert.FromRange(selection));
	}
	public async Task SetSelectionRangeAsync(int start, int length)
	{
		await WaitClientProxyTask;
		await ClientProxy.SetSelectionAsync(RangeInfoConvert.FromRange(start, length));
	}
	/// <summary>
	/// The range goes to the client only when the user or code changed SelectionRange.
	/// SelectionChanged is raised for every change, including ones written by the client.
	/// </summary>
	void UpdateSelection(HtmlSelectionRange ov, HtmlSelectionRange nv)
	{

		SetSelectionPropertiesLocker.DoLockedActionIfNotLocked(() =>
		{
			SetSelectionRangeAsync(SelectionRange);
		});
		RaiseSelectionChanged(ov, nv);
	}
	public event EventHandler<DevExpress.Maui.Core.ValueChangedEventArgs<DevExpress.Maui.HtmlEditor.HtmlSelectionRange>> SelectionChanged;
	void RaiseSelectionChanged(DevExpress.Maui.HtmlEditor.HtmlSelectionRange ov, DevExpress.Maui.HtmlEditor.HtmlSelectionRange nv)
	{
		SelectionChanged?.Invoke(this, new DevExpress.Maui.Core.ValueChangedEventArgs<DevExpress.Maui.HtmlEditor.HtmlSelectionRange>(ov, nv));
	}
	internal void OnClientRuntimeInitialized()
	{
		// The client may report readiness off the UI thread, so initialization is dispatched. It
		// sends the current read-only flag, focus and default font size.
		Dispatcher.Dispatch(async () => await ClientProxy.InitClientSide(IsReadOnly, IsFocused || HtmlEditWebView.IsFocused, DefaultFontSize));
	}
	internal void OnClientSelectionChanged(RangeInfo selectionRange, TextFormatInfo textFormatInfo, HistoryStateInfo historyStateInfo, string selectedText)
	{
		// Client values are written through SetValueFromRenderer under the selection locker. The
		// changed callbacks of these properties therefore do not send the same format back to the
		// client.
		SetSelectionPropertiesLocker.DoLockedActionIfNotLocked(() =>
		{
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextForegroundProperty, textFormatInfo.Color);
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextBackgroundProperty, textFormatInfo.BackgroundColor);

			FontAttributes fontAttributes = FontAttributes.None;
			// Only an explicit true sets a flag. False and null both leave it cleared.
			if (textFormatInfo.IsBold is true)
				fontAttributes |= FontAttributes.Bold;
			if (textFormatInfo.IsItalic is true)
				fontAttributes |= FontAttributes.Italic;
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextFontAttributesProperty, fontAttributes);

			TextDecorations textDecorations = TextDecorations.None;
			if (textFormatInfo.IsUnderline is true)
				textDecorations |= Microsoft.Maui.TextDecorations.Underline;
			if (textFormatInfo.IsStrikeout is true)
				textDecorations |= Microsoft.Maui.TextDecorations.Strikethrough;
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextDecorationsProperty, textDecorations);
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextHeadingLevelProperty, TextFormatInfo.ToHeadingStyleEnum(textFormatInfo.HeadingStyle));
			// When the client reports no alignment, Left is used, which matches the property's
			// default.
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextHorizontalAlignmentProperty, textFormatInfo.TextHorizontalAlignment ?? DevExpress.Maui.HtmlEditor.HtmlTextHorizontalAlignment.Left);

			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextFontFamilyProperty, textFormatInfo.FontFamily);
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextFontSizeProperty, HtmlFontSizeConverter.FromString(textFormatInfo.FontSize));
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextListTypeProperty, textFormatInfo.ListType);

			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextIndentProperty, TextIndentHelper.ToEnum(textFormatInfo.Indent));
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextLineHeightProperty, LineHeightConverter.FromString(textFormatInfo.LineHeight));

			MauiReflection.Element.SetValueFromRenderer(this, SelectedTextPropertyKey, selectedText);
			// A hyperlink is built only when the client reports a link URL. Otherwise the property
			// is cleared to null.
			if (textFormatInfo.Hyperlink != null)
				MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextHyperlinkProperty, new HtmlHyperlink(textFormatInfo.HyperlinkText, textFormatInfo.Hyperlink, RangeInfoConvert.ToRange(textFormatInfo.HyperlinkRange)));
			else
				MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectedTextHyperlinkProperty, null);
			// The selection range is written last, after all format properties, and UIChanged is
			// then raised once.
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectionRangeProperty, RangeInfoConvert.ToRange(selectionRange));
			RaiseUIChanged();
		});
		// These run outside the lock on every client selection change. Command availability and
		// toolbar state therefore always follow the client, even when property writes were
		// skipped.
		Commands.UpdateState(textFormatInfo.IsTable ?? false, historyStateInfo);
		ResetEditingStateCore();
	}
	internal void OnClientTextChanged(HistoryStateInfo historyStateInfo, RangeInfo selectionRange)
	{
		SetSelectionPropertiesLocker.DoLockedActionIfNotLocked(() =>
		{
			// An edit clears SelectedText to an empty string and records the client's new caret or
			// selection range. Undo and redo states are then refreshed from the history info.
			MauiReflection.Element.SetValueFromRenderer(this, SelectedTextPropertyKey, string.Empty);
			MauiReflection.Element.SetValueFromRenderer(this, HtmlEdit.SelectionRangeProperty, RangeInfoConvert.ToRange(selectionRange));
		});
		Commands.UpdateUndoRedoCommandState(historyStateInfo);
	}
	internal void OnClientGotFocus()
	{
		// Focus reported by the client is mirrored onto the web view element.
		HtmlEditWebView.Focus();
	}
	internal void OnClientLostFocus()
	{
	}
	internal async Task ResetFocus()
	{
		if (WebViewController is not null)
		{
			await WebViewController.ResetFocus();
		}
	}

	void OnHtmlSourceChanged(HtmlSource ov, HtmlSource nv)
	{
		// Cancelling first stops a previous load from completing after the new source is set, so
		// the loaded flag and event cannot come from a stale source.
		LastHtmlSourceCts?.Cancel();
		LastHtmlSourceCts?.Dispose();
		LastHtmlSourceCts = null;

		if (ov != null)
		{
			// The source is kept as a logical child, so it takes part in the element tree, and it
			// is detached along with its Changed handler when replaced.
			LogicalChildrenCore.Remove(ov);
			ov.Changed -= OnHtmlSourceUpdated;
		}

		if (nv != null)
		{
			LogicalChildrenCore.Add(nv);
		}
		SetHtmlSourceAsyncLocker.DoLockedActionIfNotLocked(() =>
		{
			if (nv == null)
				return;
			nv.Changed += OnHtmlSourceUpdated;
			LastHtmlSourceCts = new CancellationTokenSource();
			SetHtmlSourceCoreAsync(nv, LastHtmlSourceCts.Token);
		});
	}
	/// <summary>
	/// Fires when the current source reports new content. The in-flight load is cancelled and the
	/// sender is reloaded with a fresh token.
	/// </summary>
	void OnHtmlSourceUpdated(object sender, EventArgs e)
	{
		LastHtmlSourceCts?.Cancel();
		LastHtmlSourceCts?.Dispose();

		LastHtmlSourceCts = new CancellationTokenSource();
		SetHtmlSourceCoreAsync((HtmlSource)sender, LastHtmlSourceCts.Token);
	}
	/// <summary>
	/// Loading is set to true and loaded to false before fetching. After the client accepts the
	/// HTML, loading is cleared. Loaded and HtmlContentLoaded follow only if the token was not
	/// cancelled in the meantime, for example by a newer source.
	/// </summary>
	async Task SetHtmlSourceCoreAsync(HtmlSource documentSource, CancellationToken cancellationToken = default)
	{
		MauiReflection.Element.SetValueFromRenderer(this, IsHtmlContentLoadingPropertyKey, true);
		MauiReflection.Element.SetValueFromRenderer(this, IsHtmlContentLoadedPropertyKey, false);
		var htmlText = await documentSource.GetAsync(cancellationToken);
		// The HTML text can be fetched before controls exist. Only sending it to the client waits
		// for the proxy.
		await WaitClientProxyTask;
		await ClientProxy.SetHtmlAsync(htmlText, cancellationToken);

		MauiReflection.Element.SetValueFromRenderer(this, IsHtmlContentLoadingPropertyKey, false);
		if (!cancellationToken.IsCancellationRequested)
		{
			RaiseHtmlLoaded();
			MauiReflection.Element.SetValueFromRenderer(this, IsHtmlContentLoadedPropertyKey, true);
		}
	}

	void RaiseHtmlLoaded()
	{
		HtmlContentLoaded?.Invoke(this, EventArgs.Empty);
	}

	public event EventHandler HtmlContentLoaded;
	/// <summary>
	/// Holds the token source of the most recent load. Each new load replaces it, and
	/// OnHtmlSourceChanged clears it.
	/// </summary>
	CancellationTokenSource LastHtmlSourceCts { get; set; }

	void UpdateTextFormat(TextFormatInfo textFormatInfo)
	{
		// Property changes that originate from the client are skipped here. Only user or code
		// assignments reach the client.
		SetSelectionPropertiesLocker.DoLockedActionIfNotLocked(() => UpdateTextFormatCoreAsync(textFormatInfo));
	}
	async Task UpdateTextFormatCoreAsync(TextFormatInfo textFormatInfo, CancellationToken cancellationToken = default)
	{
		await WaitClientProxyTask;
		await ClientProxy.SetTextFormatAsync(textFormatInfo, cancellationToken);
	}
	internal event EventHandler UIChanged;
	void RaiseUIChanged()
	{
		UIChanged?.Invoke(this, EventArgs.Empty);
	}
	void UpdateDefaultToolbarVisibility()
	{
		if (DefaultToolbar == null)
			return;

		// The toolbar is attached to this editor only while ShowToolbar is true. It is visible
		// only when ShowToolbar is true and the state is not Hidden.
		if (ShowToolbar && DefaultToolbar != null)
			DefaultToolbar.Owner = this;
		else
			DefaultToolbar.Owner = null;
		DefaultToolbar.IsVisible = ShowToolbar && ToolbarState != ToolbarState.Hidden;
	}
	/// <summary>
	/// Before the proxy exists nothing is sent. Otherwise the editor is read-only if any of these
	/// holds: the control is disabled, IsReadOnly is true, AllowUserInput is false, or the argument
	/// is false.
	/// </summary>
	async Task UpdateAllowUserInput(bool allowUserInput)
	{
		if (IsClientProxyReady)
			await ClientProxy.SetReadOnlyAsync(!IsEnabled || IsReadOnly || !AllowUserInput || !allowUserInput);
	}

	internal async Task DisableUserInputInternalAsync()
	{
		AllowUserInputInternal = false;
		await UpdateAllowUserInput(AllowUserInputInternal);
	}
	internal async Task EnableUserInputInternalAsync()
	{
		AllowUserInputInternal = true;
		await UpdateAllowUserInput(AllowUserInputInternal);
	}

	void UpdateIsReadOnly()
	{
		if (!IsClientProxyReady)
			return;

		// When IsReadOnly is true the argument is false, but the IsReadOnly term already makes the
		// result read-only. When it is false, the other three conditions still decide.
		UpdateAllowUserInput(!IsReadOnly);
		RaiseUIChanged();
		Commands.UpdateReadOnlyState();
	}

	protected override void OnBindingContextChanged()
	{
		base.OnBindingContextChanged();
		// The binding context is copied to the source so that bindings declared on the HtmlSource
		// resolve against the same data as the editor.
		if (HtmlSource != null && HtmlSource.BindingContext != BindingContext)
			HtmlSource.SetValue(BindingContextProperty, BindingContext);
	}

	protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
	{
		// Measuring is the first point at which child controls are guaranteed to exist, and
		// creating them here completes WaitClientProxyTask.
		EnsureControlsCreated();
		return base.MeasureOverride(widthConstraint, heightConstraint);
	}
	protected override Size MeasureCore(Size s)
	{
		double width = 0;
		double height = 0;
		// The toolbar is measured first and its height reserved. For example, with 400x600
		// available and a toolbar 44 tall, the web view is measured with 556 of height.
		if (DefaultToolbar != null && DefaultToolbar.IsVisible)
		{
			var size = MeasureChild(DefaultToolbar, new Size(s.Width, s.Height));
			width = Math.Max(width, size.Width);
			height += size.Height;
		}
		{
			var size = MeasureChild(HtmlEditWebView, new Size(s.Width, s.Height - height));
			width = Math.Max(width, size.Width);
			height += size.Height;
		}
		// The summed height is clamped to the available height, so the result never exceeds the
		// constraint.
		if (height > s.Height)
			height = s.Height;
		var res = new Size(width, height);
		return res;
	}
	protected override void ArrangeCore(Rect bounds)
	{
		var left = bounds.X;
		var top = bounds.Y;
		EnsureControlsCreated();
		// The toolbar gets its desired height, or zero when hidden, and the web view takes the
		// rest. In a 400x600 box with a 44-tall toolbar, the web view fills 0 to 556 and the
		// toolbar starts at 556.
		Size toolbarSize = ((DefaultToolbar?.IsVisible ?? false) ? DefaultToolbar?.DesiredSize : null) ?? Size.Zero;
		ArrangeChild(HtmlEditWebView, new Rect(new Point(left, top), new Size(bounds.Width, bounds.Height - toolbarSize.Height)));
		if (DefaultToolbar?.IsVisible ?? false)
		{
			top += bounds.Height - toolbarSize.Height;
			ArrangeChild(DefaultToolbar, new Rect(new Point(left, top), new Size(bounds.Width, toolbarSize.Height)));
		} ;
	}
	void EnsureControlsCreated()
	{
		// The null check makes creation happen only once. This matters because SetResult on the
		// completion source throws if called a second time.
		if (HtmlEditWebView == null)
		{
			HtmlEditWebView = new HtmlEditWebView();
			WebViewController = new HtmlEditWebViewController(this, HtmlEditWebView);
			InputTransparent = false;
			VisualChildrenCore.Add(HtmlEditWebView);

			var runtime = new WebViewClientRuntime(HtmlEditWebView);
			ClientProxy = new HtmlEditClientInteropProxy(this, runtime);
			// The runtime and proxy reference each other. The completion source is set only after
			// ClientProxy is assigned, so code resuming from the wait finds it non-null.
			runtime.ProxyObject = ClientProxy;
			WaitClientProxyTaskCompletionSource.SetResult();

			// A zero animation duration makes toolbar changes appear at once.
			DefaultToolbar = new HtmlEditToolbar() { 
				AnimationDuration = TimeSpan.FromMilliseconds(0),
			};
			UpdateDefaultToolbarVisibility();
			VisualChildrenCore.Add(DefaultToolbar);

			// The read-only state of the commands is refreshed on a later dispatcher pass rather
			// than during layout.
			Dispatcher.Dispatch(() =>
			{
				Commands.UpdateReadOnlyState();
			});
		}
	}
	protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);
		// A change to IsEnabled recomputes the client read-only state. Every property name is also
		// forwarded to the web view controller once it exists.
		if (propertyName == nameof(IsEnabled))
			UpdateAllowUserInput(!IsReadOnly);
		WebViewController?.Update(propertyName);
	}
	#endregion
}
