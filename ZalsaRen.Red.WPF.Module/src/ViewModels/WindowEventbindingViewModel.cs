/*
 * Turns window key bindings and window move and resize notifications into Prism events, so other
 * parts of the program can react without a reference to the window. Each command is built on the
 * first read of its property, kept in a static field and returned again on later reads. Every
 * handler resolves the event aggregator from the IoC container at call time and publishes one
 * event with a fixed payload.
 */
using System;
using System.Windows;
using System.Windows.Input;

using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
	public static class WindowEventbindingViewModel
	{

		/// <summary>
		/// Null until the matching property is first read; from then on that property returns this
		/// same DelegateCommand instance.
		/// </summary>
		private static ICommand _zoomInKeyBingdingCommand;
		private static ICommand _zoomOutKeyBingdingCommand;
		private static ICommand _applicationMinimiseCommand;
		private static ICommand _applicationExistCommand;

		public static ICommand ZoomInKeyBingdingCommand
		{
			get
			{
				if (_zoomInKeyBingdingCommand == null)
					_zoomInKeyBingdingCommand = new DelegateCommand(ResponseZoomInKeyEnter);
				return _zoomInKeyBingdingCommand;
			}
		}

		/// <summary>
		/// Public and static, so code can call it directly as well as through
		/// ZoomInKeyBingdingCommand; both routes publish the same event.
		/// </summary>
		public static void ResponseZoomInKeyEnter()
		{
			IEventAggregator eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
			eventAggregator.GetEvent<ZoomInKeyEnterEvent>().Publish(0);
		}

		public static ICommand ZoomOutKeyBingdingCommand
		{
			get
			{
				if (_zoomOutKeyBingdingCommand == null)
					_zoomOutKeyBingdingCommand = new DelegateCommand(ResponseZoomOutKeyEnter);
				return _zoomOutKeyBingdingCommand;
			}
		}

		public static void ResponseZoomOutKeyEnter()
		{
			IEventAggregator eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
			eventAggregator.GetEvent<ZoomOutKeyEnterEvent>().Publish(1);
		}

		/// <summary>
		/// Publishes the same event and payload as WindowSizeChanged, so a subscriber receives the
		/// same message for a move as for a resize.
		/// </summary>
		public static void WindowPositionChanged(object sender, EventArgs e)
		{
			IEventAggregator eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
			eventAggregator.GetEvent<WindowSizeChangeEvent>().Publish(1);
		}

		public static void WindowSizeChanged(object sender, SizeChangedEventArgs e)
		{
			IEventAggregator eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
			eventAggregator.GetEvent<WindowSizeChangeEvent>().Publish(1);
		}

		public static ICommand ApplicationMinimiseCommand
		{
			get
			{
				if (_applicationMinimiseCommand == null)
					_applicationMinimiseCommand = new DelegateCommand(ApplicationMinisize);
				return _applicationMinimiseCommand;
			}
		}

		public static void ApplicationMinisize()
		{
			IEventAggregator eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
			eventAggregator.GetEvent<MinimiseApplicationKeyEnterEvent>().Publish(1);
		}

		public static ICommand ApplicationExistCommand
		{
			get
			{
				if (_applicationExistCommand == null)
					_applicationExistCommand = new DelegateCommand(ApplicationExist);
				return _applicationExistCommand;
			}
		}

		public static void ApplicationExist()
		{
			IEventAggregator eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
			eventAggregator.GetEvent<ApplicationExitKeyEnterEvent>().Publish(1);
		}
	}
}
