#if ANDROID || IOS

using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
#if ANDROID
using HandlerView = global::Android.Views.ViewGroup;
#else
using HandlerView = global::UIKit.UIView;
#endif

namespace DevExpress.Maui.Core.Internal {
    public abstract class DXViewHandlerBase<TVirtualView> : ViewHandler<TVirtualView, HandlerView>
        where TVirtualView : class, IView {

        protected DXViewHandlerBase(IPropertyMapper mapper, CommandMapper? commandMapper = null)
            : base(mapper, commandMapper) { }

        public sealed override void SetVirtualView(IView view) {
            IView oldView = VirtualView;
            base.SetVirtualView(view);

            var nv = VirtualView;
            if(!ReferenceEquals(oldView, nv)) {
#pragma warning disable CS8604 // Possible null reference argument.
                InitOnVirtualViewChanged(PlatformView, (TVirtualView)oldView, nv);
#pragma warning restore CS8604 // Possible null reference argument.
            }
        }

        protected sealed override void ConnectHandler(HandlerView platformView) {
            base.ConnectHandler(platformView);
        }
        protected sealed override void DisconnectHandler(HandlerView platformView) {
            UnInit(platformView);
            base.DisconnectHandler(platformView);
        }

        protected void RecreatePlatformView() {
            throw new InvalidOperationException("TODO: RecreatePlatformView");
        }

        protected abstract void InitOnVirtualViewChanged([NotNull] HandlerView pView, TVirtualView ov, [NotNull] TVirtualView nv);
        protected abstract void UnInit([NotNull] HandlerView pView);
    }
}
#endif
