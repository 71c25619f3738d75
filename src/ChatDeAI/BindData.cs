/*
 * View model bound as MainWindow's DataContext. Only ZoomingRate raises change notification,
 * through SetProperty, so slider moves reach MainWindow's handler. The range and layout values are
 * plain properties that are set once before binding.
 */
namespace ChatDeAI;

using ControlLibrary;
using System.Windows;

/// <summary>
/// 画面のバインディング
/// </summary>
public class BindData : ViewModelBase
{
    private int _rate; // ZoomingRate

    /// <summary>ズーム割合</summary>
    public int ZoomingRate { get => _rate; set => SetProperty(ref _rate, value); }

    /// <summary>ズーム範囲(最小)</summary>
    public int MinZooming { get; set; }

    /// <summary>ズーム範囲(最大)</summary>
    public int MaxZooming { get; set; }

    /// <summary>ズーム単位</summary>
    public int ZoomStep { get; set; }

    public int MenuWidth { get; set; }

    /// <summary>ズーム情報の幅</summary>
    public int ZoomWidth { get; set; }

    /// <summary>ズーム割合の目盛</summary>
    public Thickness ZoomTitle { get; set; }

    /// <summary>ズーム値のスライダーバー</summary>
    public Thickness ZoomSlider { get; set; }
}
