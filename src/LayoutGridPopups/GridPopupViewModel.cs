/*
 * Base view model for a popup that wraps a grid control. It exposes bindable size, expansion and
 * tooltip state, plus commands to expand, collapse and reset. Expanding sizes the scroll area to
 * fill the primary screen below the grid's on-screen position, and collapsing restores the initial
 * 456 by 700 size. Subclasses supply the reset behavior, and the shown subclasses also set the
 * tooltip.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop.LayoutGrid;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LayoutGridPopups
{
    internal abstract class GridPopupViewModel<TGridControl>
		: ViewModelBase where TGridControl : IGridControl
	{
        private double mScrollMaxHeight; 
        private double mScrollWidth;
		private bool mIsPopupExpanded;
		private string mToolTipText;
		private ICommand mExpandPopupCommand;
		private ICommand mCollapsePopupCommand;

		private readonly ICommand mResetPlatesToDefaultCommand;
		private readonly TGridControl mGrid;

		protected GridPopupViewModel(TGridControl grid)
        {
			// A null grid is rejected because expanding reads the grid's screen position.
			if (grid == null)
				throw new ArgumentNullException(nameof(grid));
			mGrid = grid;
			// The cInitial fields use instance initializers, so they are already assigned when the
			// constructor body runs.
			ScrollMaxHeight = cInitialScrollMaxHeight;
			ScrollWidth = cInitialScrollWidth;
			ExpandPopupCommand = new RelayCommand(OnExpandPopup);
			CollapsePopupCommand = new RelayCommand(OnCollapsePopup);
			mResetPlatesToDefaultCommand = new RelayCommand(ResetPlatesToDefault);
		}

		public double ScrollMaxHeight
        {
			get { return mScrollMaxHeight;}
			set
            {
				mScrollMaxHeight = value;
				RaisePropertyChanged(nameof(ScrollMaxHeight));
			}
		}

        public double ScrollWidth
        {
			get { return mScrollWidth; }
			set
            {
				mScrollWidth = value;
				RaisePropertyChanged(nameof(ScrollWidth));
			}
		}

		public bool IsPopupExpanded
        {
			get { return mIsPopupExpanded; }
			set
            {
				mIsPopupExpanded = value;
				RaisePropertyChanged(nameof(IsPopupExpanded));
			}
		}

		public string ToolTipText
        {
			get { return mToolTipText; }
			set
            {
				mToolTipText = value;
				RaisePropertyChanged(nameof(ToolTipText));
			}
		}

		public ICommand ExpandPopupCommand
        {
			get { return mExpandPopupCommand; }
			set { mExpandPopupCommand = value; }
		}

		public ICommand CollapsePopupCommand
        {
			get { return mCollapsePopupCommand; }
			set { mCollapsePopupCommand = value; }
		}

		public ICommand ResetPlatesToDefaultCommand => mResetPlatesToDefaultCommand;
		public TGridControl Grid => mGrid;
        /// <summary>
        /// Runs when ResetPlatesToDefaultCommand executes; each subclass decides what gets reset.
        /// </summary>
        protected abstract void ResetPlatesToDefault();

		private void OnCollapsePopup()
		{
			IsPopupExpanded = false;
			ScrollMaxHeight = cInitialScrollMaxHeight;
			ScrollWidth = cInitialScrollWidth;
		}

		private void OnExpandPopup()
		{
			IsPopupExpanded = true;
			var p = Grid.PointToScreen(new Point(0.0, 0.0));

			// The height runs from the grid's top on screen down to the full-screen client height,
			// minus an 8-pixel margin; for example, a height of 1040 with the grid at Y 200 gives
			// 832.
			ScrollMaxHeight = SystemParameters.FullPrimaryScreenHeight - 2 * 4 - p.Y;
			ScrollWidth = SystemParameters.FullPrimaryScreenWidth - 16;
		}

		private readonly double cInitialScrollMaxHeight = 456;
		private readonly double cInitialScrollWidth = 700;
	}
}
