/*
 * Draws a small icon either as text in the theme's icon font or as a bundled image, choosing anew
 * each time it rebuilds. Before the control is loaded, property changes are ignored; the Loaded
 * handler does the first build, and after that every change to the key, glyph, image or size
 * replaces the child. A glyph is used only when the icon font is set and some glyph text resolves;
 * otherwise the image is used, or the child is cleared.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SoftwareUpdate.UserInterface;

/// <summary>
/// A decorator that shows a glyph from the icon font and falls back to a bundled
/// image when that font or glyph is not available.
/// </summary>
public class SymbolIcon : Decorator
{
    #region Dependency properties

    /// <summary>Resource key resolved to the glyph text.</summary>
    public static readonly DependencyProperty GlyphKeyProperty =
        DependencyProperty.Register(nameof(GlyphKey), typeof(string), typeof(SymbolIcon),
            new PropertyMetadata(null, OnChanged));

    /// <summary>Glyph text used when GlyphKey does not resolve.</summary>
    public static readonly DependencyProperty GlyphProperty =
        DependencyProperty.Register(nameof(Glyph), typeof(string), typeof(SymbolIcon),
            new PropertyMetadata(null, OnChanged));

    /// <summary>Image path shown when no glyph can be displayed.</summary>
    public static readonly DependencyProperty FallbackImageProperty =
        DependencyProperty.Register(nameof(FallbackImage), typeof(string), typeof(SymbolIcon),
            new PropertyMetadata(null, OnChanged));

    /// <summary>
    /// Default 16; used as the font size for a glyph and as both width and height for the fallback
    /// image.
    /// </summary>
    public static readonly DependencyProperty SizeProperty =
        DependencyProperty.Register(nameof(Size), typeof(double), typeof(SymbolIcon),
            new PropertyMetadata(16.0, OnChanged));

    /// <summary>
    /// Reuses the inheritable text foreground property, so a brush set on an ancestor reaches the
    /// icon without being set here.
    /// </summary>
    public static readonly DependencyProperty ForegroundProperty =
        TextElement.ForegroundProperty.AddOwner(typeof(SymbolIcon));

    #endregion

    #region Properties

    public string GlyphKey
    {
        get { return (string)GetValue(GlyphKeyProperty); }
        set { SetValue(GlyphKeyProperty, value); }
    }

    public string Glyph
    {
        get { return (string)GetValue(GlyphProperty); }
        set { SetValue(GlyphProperty, value); }
    }

    public string FallbackImage
    {
        get { return (string)GetValue(FallbackImageProperty); }
        set { SetValue(FallbackImageProperty, value); }
    }

    public double Size
    {
        get { return (double)GetValue(SizeProperty); }
        set { SetValue(SizeProperty, value); }
    }

    public Brush Foreground
    {
        get { return (Brush)GetValue(ForegroundProperty); }
        set { SetValue(ForegroundProperty, value); }
    }

    #endregion

    public SymbolIcon()
    {
        // The first build happens here because OnChanged skips changes made before the control is
        // loaded.
        Loaded += (s, e) => Update();
    }

    private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var icon = (SymbolIcon)d;
        // Skipping unloaded icons means property values set in XAML cause no early rebuilds; the
        // Loaded handler picks them all up at once.
        if (icon.IsLoaded)
            icon.Update();
    }

    private void Update()
    {
        var font = DialogTheme.GetIconFont(this);

        // Resolve the key first, otherwise use the direct glyph
        string raw = null;
        if (GlyphKey != null)
            raw = TryFindResource(GlyphKey as object) as string;
        raw ??= Glyph;
        var glyph = raw;

        if (font != null && !string.IsNullOrEmpty(glyph))
        {
            var tb = new TextBlock
            {
                FontFamily = font,
                FontSize = Size,
                Text = glyph,
                TextAlignment = TextAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // A binding rather than a copied value lets later Foreground changes recolour the
            // text, since Foreground has no change callback to trigger a rebuild.
            tb.SetBinding(TextBlock.ForegroundProperty,
                new System.Windows.Data.Binding(nameof(Foreground)) { Source = this });
            Child = tb;
            return;
        }

        // Fall back to a bundled image
        if (!string.IsNullOrEmpty(FallbackImage))
        {
            Child = new Image
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/SoftwareUpdate;component/" + FallbackImage, UriKind.Absolute)),
                Width = Size,
                Height = Size,
                Stretch = Stretch.Uniform
            };
        }
        else
        {
            // Clears any earlier glyph or image so a stale icon does not stay visible.
            Child = null;
        }
    }
}
