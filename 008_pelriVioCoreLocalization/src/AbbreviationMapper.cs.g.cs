#define DEBUG
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace pelriVio.Core.Localization
{
	[global::System.ComponentModel.Composition.Export(typeof(global::pelriVio.Core.Localization.IAbbreviationMapper))]
	public sealed partial class AbbreviationMapper : global::pelriVio.Core.Localization.IAbbreviationMapper
	{
		public AbbreviationMapper()
		{
		}
	}
}
namespace pelriVio.Core.Localization
{
	[global::System.ComponentModel.Composition.Export(typeof(global::pelriVio.Core.Localization.ILocalizedFileService))]
	public sealed partial class LocalizedFileService : global::pelriVio.Core.Localization.ILocalizedFileService
	{
		public LocalizedFileService()
		{
		}
	}
}
namespace pelriVio.Core.Localization
{
	[global::System.ComponentModel.Composition.Export(typeof(global::pelriVio.Core.Localization.IRegionManager))]
	public sealed partial class RegionManager : global::pelriVio.Core.Localization.IRegionManager
	{
		private global::System.EventHandler<global::pelriVio.Core.Localization.RegionChangedEventArgs> regionChanged;

		public event global::System.EventHandler<global::pelriVio.Core.Localization.RegionChangedEventArgs> RegionChanged
		{
			add
			{
				global::System.EventHandler<global::pelriVio.Core.Localization.RegionChangedEventArgs> current = this.regionChanged;
				System.EventHandler<RegionChangedEventArgs> two;
				do
				{
					two = current;
					System.EventHandler<RegionChangedEventArgs> value2 = two + value;
					current = System.Threading.Interlocked.CompareExchange<System.EventHandler<global::pelriVio.Core.Localization.RegionChangedEventArgs>>(ref this.regionChanged, value2, two);
				}
				while ((object)current != (object)two);
			}
			remove
			{
				global::System.EventHandler<global::pelriVio.Core.Localization.RegionChangedEventArgs> current = this.regionChanged;
				System.EventHandler<RegionChangedEventArgs> two;
				do
				{
					two = current;
					System.EventHandler<RegionChangedEventArgs> value2 = two - value;
					current = System.Threading.Interlocked.CompareExchange<System.EventHandler<global::pelriVio.Core.Localization.RegionChangedEventArgs>>(ref this.regionChanged, value2, two);
				}
				while ((object)current != (object)two);
			}
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void raise_RegionChanged(object sender, global::pelriVio.Core.Localization.RegionChangedEventArgs e)
		{
			global::System.EventHandler<global::pelriVio.Core.Localization.RegionChangedEventArgs> handler = this.regionChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		[global::System.ComponentModel.Composition.ImportingConstructor]
		private RegionManager()
		{
		}
	}
}
namespace pelriVio.Core.Localization
{
	[global::System.ComponentModel.Composition.Export(typeof(global::pelriVio.Core.Localization.ILanguagesManager))]
	public sealed partial class LanguagesManager : global::pelriVio.Core.Localization.ILanguagesManager
	{
		private global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> displayLanguageChanged;

		private global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> printLanguageChanged;

		public event global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> DisplayLanguageChanged
		{
			add
			{
				global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> current = this.displayLanguageChanged;
				System.EventHandler<LanguageChangedEventArgs> two;
				do
				{
					two = current;
					System.EventHandler<LanguageChangedEventArgs> value2 = two + value;
					current = System.Threading.Interlocked.CompareExchange<System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs>>(ref this.displayLanguageChanged, value2, two);
				}
				while ((object)current != (object)two);
			}
			remove
			{
				global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> current = this.displayLanguageChanged;
				System.EventHandler<LanguageChangedEventArgs> two;
				do
				{
					two = current;
					System.EventHandler<LanguageChangedEventArgs> value2 = two - value;
					current = System.Threading.Interlocked.CompareExchange<System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs>>(ref this.displayLanguageChanged, value2, two);
				}
				while ((object)current != (object)two);
			}
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void raise_DisplayLanguageChanged(object sender, global::pelriVio.Core.Localization.LanguageChangedEventArgs e)
		{
			global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> handler = this.displayLanguageChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public event global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> PrintLanguageChanged
		{
			add
			{
				global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> current = this.printLanguageChanged;
				System.EventHandler<LanguageChangedEventArgs> two;
				do
				{
					two = current;
					System.EventHandler<LanguageChangedEventArgs> value2 = two + value;
					current = System.Threading.Interlocked.CompareExchange<System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs>>(ref this.printLanguageChanged, value2, two);
				}
				while ((object)current != (object)two);
			}
			remove
			{
				global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> current = this.printLanguageChanged;
				System.EventHandler<LanguageChangedEventArgs> two;
				do
				{
					two = current;
					System.EventHandler<LanguageChangedEventArgs> value2 = two - value;
					current = System.Threading.Interlocked.CompareExchange<System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs>>(ref this.printLanguageChanged, value2, two);
				}
				while ((object)current != (object)two);
			}
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void raise_PrintLanguageChanged(object sender, global::pelriVio.Core.Localization.LanguageChangedEventArgs e)
		{
			global::System.EventHandler<global::pelriVio.Core.Localization.LanguageChangedEventArgs> handler = this.printLanguageChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public global::System.Collections.Generic.IReadOnlyList<global::pelriVio.Core.Localization.LanguageAbbreviation> GetAvailableDisplayLanguages()
		{
			return this.a(0);
		}

		public global::System.Collections.Generic.IReadOnlyList<global::pelriVio.Core.Localization.LanguageAbbreviation> GetAvailablePrintLanguages()
		{
			return this.a(1);
		}

		public unsafe void ResetDisplayLanguage()
		{
			global::pelriVio.Core.Localization.LanguageAbbreviation previousLanguage = this.GetDisplayLanguage();
			global::Module1.a(global::Module1.h());
			global::pelriVio.Core.Localization.LanguageAbbreviation languageAbbreviation = this.GetDisplayLanguage();
			this.raise_DisplayLanguageChanged(this, new global::pelriVio.Core.Localization.LanguageChangedEventArgs(previousLanguage, languageAbbreviation));
			GC.KeepAlive(this);
		}

		[global::System.ComponentModel.Composition.ImportingConstructor]
		private LanguagesManager()
		{
		}
	}
}
internal sealed partial class TranslationModule : global::pelriVio.Core.Localization.ITranslationModule
{
	private unsafe global::NativeLayout168* nativeModule;

	public unsafe TranslationModule(global::NativeLayout168* nativeModule)
	{
		this.nativeModule = nativeModule;
	}
}
namespace pelriVio.Core.Localization
{
	[global::System.ComponentModel.Composition.Export(typeof(global::pelriVio.Core.Localization.ITranslationService))]
	[global::System.ComponentModel.Composition.Export(typeof(global::pelriVio.Core.Localization.ITranslationManager))]
	public sealed partial class TranslationManager : global::pelriVio.Core.Localization.ITranslationManager
	{
		public global::pelriVio.Core.Localization.ITranslationModule GetOrCreateTranslationModule(global::System.Reflection.Module module, string modulePath)
		{
			IntPtr iNSTANCE = global::System.Runtime.InteropServices.Marshal.GetHINSTANCE(module);
			return this.a(iNSTANCE, modulePath);
		}

		private unsafe global::pelriVio.Core.Localization.ITranslationModule CreateTranslationModule(IntPtr instance)
		{
			global::NativeLayout4* pointer = (global::NativeLayout4*)instance.ToPointer();
			global::NativeLayout168* ptr = global::Module1.a(global::Module1.h(), pointer);
			if (ptr == null)
			{
				return null;
			}
			return new global::TranslationModule(ptr);
		}

		[global::System.ComponentModel.Composition.ImportingConstructor]
		private TranslationManager()
		{
		}

		public global::pelriVio.Core.Localization.ITranslationModule GetTranslationModule(global::System.Reflection.Module module)
		{
			IntPtr iNSTANCE = global::System.Runtime.InteropServices.Marshal.GetHINSTANCE(module);
			return this.CreateTranslationModule(iNSTANCE);
		}

		public string Translate(string formatText, Assembly callingAssembly, params object[] args)
		{
			return string.Format(this.Translate(formatText, callingAssembly), args);
		}

		public string Translate(string formatText, params object[] args)
		{
			return string.Format(this.Translate(formatText, Assembly.GetCallingAssembly()), args);
		}

		public string Translate(string text, Assembly callingAssembly)
		{
			Module module = callingAssembly.GetModules()[0];
			global::pelriVio.Core.Localization.ITranslationModule translationModule = this.GetOrCreateTranslationModule(module, callingAssembly.Location);
			string text2;
			if (!((object)translationModule == null))
			{
				text2 = translationModule.Translate(text);
			}
			else
			{
				string fullName = callingAssembly.FullName;
				string message = string.Format("No translation for module '{0}'", fullName);
				string fullName2 = callingAssembly.FullName;
				bool condition = fullName2.Contains("Sandbox");
				Debug.Assert(condition, message);
				if (text != null && text.StartsWith("@"))
				{
					int num = text.IndexOf("@", 1);
					if (num > 0)
					{
						text = text.Substring(num + 1);
					}
				}
				text2 = text;
			}
			return text2;
		}

		public string Translate(string text)
		{
			return this.Translate(text, Assembly.GetCallingAssembly());
		}
	}
}
namespace bu
{
	[global::System.Serializable]
	internal class ModuleLoadException : Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public ModuleLoadException(string message) : base(message)
		{
		}
	}
}
namespace bu
{
	[global::System.Serializable]
	internal class ModuleLoadExceptionHandlerException : global::bu.ModuleLoadException
	{
		private Exception nestedException;

		private const string formatString = "\n{0}: {1}\n" +
			"--- Start of primary exception ---\n" +
			"{2}\n" +
			"--- End of primary exception ---\n" +
			"\n" +
			"--- Start of nested exception ---\n" +
			"{3}\n" +
			"--- End of nested exception ---\n";

		protected ModuleLoadExceptionHandlerException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			Type typeFromHandle = typeof(Exception);
			this.NestedException = (Exception)info.GetValue("NestedException", typeFromHandle);
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			this.NestedException = nestedException;
		}

		public Exception NestedException
		{
			get
			{
				return this.nestedException;
			}
			set
			{
				this.nestedException = value;
			}
		}

		public override string ToString()
		{
			string text;
			if (base.InnerException != null)
			{
				text = base.InnerException.ToString();
			}
			else
			{
				text = string.Empty;
			}
			string text2;
			if (this.NestedException != null)
			{
				text2 = this.NestedException.ToString();
			}
			else
			{
				text2 = string.Empty;
			}
			return string.Format(formatString, new object[]
			{
				base.GetType(),
				(base.Message == null) ? string.Empty : base.Message,
				(text == null) ? string.Empty : text,
				(text2 == null) ? string.Empty : text2
			});
		}

		[global::System.Security.SecurityCritical]
		public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			Type typeFromHandle = typeof(Exception);
			Exception nestedException = this.NestedException;
			info.AddValue("NestedException", nestedException, typeFromHandle);
		}
	}
}
internal class ShutdownHookStack : global::System.Collections.Stack
{
	private static object syncRoot;

	internal static global::ShutdownHookStack Instance;

	[global::System.Security.SecurityCritical]
	static ShutdownHookStack()
	{
		ShutdownHookStack.syncRoot = new object();
		ShutdownHookStack.Instance = new global::ShutdownHookStack();
	}

	[global::System.Security.SecuritySafeCritical]
	private ShutdownHookStack()
	{
		global::System.EventHandler value = new global::System.EventHandler(this.OnShutdown);
		AppDomain.CurrentDomain.DomainUnload += value;
		AppDomain.CurrentDomain.ProcessExit += value;
	}

	[global::System.Security.SecuritySafeCritical]
	internal void RegisterShutdownHandler(EventHandler handler)
	{
		bool lockTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			Monitor.Enter(ShutdownHookStack.syncRoot, ref lockTaken);
			RuntimeHelpers.PrepareDelegate(handler);
			base.Push(handler);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(ShutdownHookStack.syncRoot);
			}
		}
	}

	[global::System.Runtime.ConstrainedExecution.PrePrepareMethod]
	[global::System.Security.SecurityCritical]
	private void OnShutdown(object sender, EventArgs e)
	{
		bool lockTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			Monitor.Enter(ShutdownHookStack.syncRoot, ref lockTaken);
			IEnumerator enumerator = base.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					((EventHandler)enumerator.Current)(sender, e);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(ShutdownHookStack.syncRoot);
			}
		}
	}
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct NativeLayout16C
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 96)]
internal struct NativeLayout96
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct NativeLayout24B
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct NativeLayout16A
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8C
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct NativeLayout40
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct NativeLayout16B
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct NativeLayout64B
{
	private short storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 352)]
internal struct NativeLayout352
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct NativeLayout36B
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ModuleHandle
{
	private long storage;

	[global::System.Runtime.CompilerServices.SpecialName]
	public static unsafe void Release(global::ModuleHandle* handle)
	{
		global::Module1.a(handle);
	}
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8B
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct NativeLayout20A
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct NativeLayout36C
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct NativeLayout36A
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct NativeLayout12
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 38)]
internal struct NativeLayout38
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct NativeLayout4
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct NativeLayout28
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct NativeLayout56
{
	private long storage;

	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct NestedLayout24
	{
		private long storage;
	}
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8F
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8A
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 168)]
internal struct NativeLayout168
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 88)]
internal struct NativeLayout88
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 72)]
internal struct NativeLayout72
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8E
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct NativeLayout20C
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct NativeLayout64A
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct NativeLayout24C
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct NativeLayout20B
{
	private int storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8G
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct NativeLayout36D
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8D
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8I
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct NativeLayout24A
{
	private long storage;
}
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeLayout8H
{
	private long storage;
}
