/*
 * Declares fixed-size value types that give managed code names for native C++, ATL, standard
 * library and Windows types, so unsafe code can hold pointers to native objects without seeing
 * their members. Each type's byte count comes from StructLayout Size. Its lone private field is
 * never read; it only sets alignment and a minimum width. NativeCppClass marks each type as a
 * native class. The wrapper types declared in the per-control namespaces are the ones the Globals
 * classes and CSCallBack point at.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ATL;
using WPFCommonCtrls.Batch;
using WPFCommonCtrls.Common;
using nsIPPImageViewer;
using nsIPPListView;
using BatchActionListBox;
using BatchPhotoListView;
using BatchStepButtons;
using std;
using TokenizerControlWrapper;
using ScriptSelectionListBoxWrapper;
using ModuleLoading;

/// <summary>
/// Size fixes the record at 31 bytes though its field needs only 8; pointer steps and copies use
/// that declared size, so it has to equal the native class's size.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 31)]
internal struct OpaqueRecord01
{
	/// <summary>
	/// Never read; the field only gives the record the alignment of a long and a body.
	/// </summary>
	private long dummy;
}

/// <summary>
/// UnsafeValueType marks a value type whose contents may overrun a buffer; OpaqueRecord01 to
/// OpaqueRecord16 all carry it, and attribute order among them has no effect.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 42)]
[UnsafeValueType]
internal struct OpaqueRecord02
{
	private long dummy;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 45)]
internal struct OpaqueRecord03
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 47)]
[UnsafeValueType]
internal struct OpaqueRecord04
{
	private long dummy;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 49)]
internal struct OpaqueRecord05
{
	private long dummy;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 53)]
internal struct OpaqueRecord06
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 55)]
[UnsafeValueType]
internal struct OpaqueRecord07
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 56)]
[UnsafeValueType]
internal struct OpaqueRecord08
{
	private long dummy;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 62)]
internal struct OpaqueRecord09
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 64)]
[UnsafeValueType]
internal struct OpaqueRecord10
{
	private long dummy;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 67)]
internal struct OpaqueRecord11
{
	private long dummy;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 68)]
internal struct OpaqueRecord12
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 69)]
[UnsafeValueType]
internal struct OpaqueRecord13
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 71)]
[UnsafeValueType]
internal struct OpaqueRecord14
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 75)]
[UnsafeValueType]
internal struct OpaqueRecord15
{
	private long dummy;
}

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 83)]
internal struct OpaqueRecord16
{
	private long dummy;
}

/// <summary>
/// OpaqueRecord17 to OpaqueRecord20 hold an int instead of a long, so their alignment is that of an
/// int; sizes range from 12 to 44 bytes.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct OpaqueRecord17
{
	private int dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct OpaqueRecord18
{
	private int dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct OpaqueRecord19
{
	private int dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct OpaqueRecord20
{
	private int dummy;
}

/// <summary>
/// CConnectLanguage has no accessible member, so managed code can only hold, pass or copy its 224
/// bytes.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 224)]
internal struct CConnectLanguage
{
	private long dummy;
}

/// <summary>
/// This CRect is unrelated to WPF's Rect; it has no fields that managed code could read as
/// coordinates.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CRect
{
	private int dummy;
}

/// <summary>
/// At 864 bytes this is the largest record here; passing it by value copies every byte, whereas a
/// pointer moves only an address.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 864)]
internal struct CXUIVisualManager
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CXVisualColorManager
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HINSTANCE__
{
	private int dummy;
}

/// <summary>
/// A Windows HWND is a pointer to HWND__, so window handles reach managed code typed as HWND__*,
/// and nothing here reads the 4 bytes it points to.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HWND__
{
	private int dummy;
}

/// <summary>
/// Each control has a data-change record paired with a wrapper record, both 8 bytes: action list
/// box, photo list view, step buttons, IPP list view, script selection list box and tokenizer.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IBatchActionListBoxDataChange
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IBatchActionListBoxWrapper
{
	private long dummy;

	/// <summary>
	/// CLSCompliant(false) keeps CLS-checking languages from relying on this public nested type;
	/// each wrapper's ItemData is a separate 24-byte type, so one cannot be assigned to another.
	/// </summary>
	[CLSCompliant(false)]
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	public struct ItemData
	{
		private long dummy;
	}
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IBatchPhotoListViewDataChange
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IBatchPhotoListViewWrapper
{
	private long dummy;

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	[CLSCompliant(false)]
	public struct ItemData
	{
		private long dummy;
	}
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IBatchStepButtonsDataChange
{
	private long dummy;
}

/// <summary>
/// Unlike the list box and list view wrapper records, this one has no nested ItemData.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IBatchStepButtonsWrapper
{
	private long dummy;
}

/// <summary>
/// ICLRRuntimeHost and ICorRuntimeHost name the CLR hosting COM interfaces as opaque records,
/// separate from any managed interop interface definitions.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ICLRRuntimeHost
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ICorRuntimeHost
{
	private long dummy;
}

/// <summary>
/// The image viewer wrapper record has no matching data-change record.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IIPPImageViewerWrapper
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IIPPListViewDataChange
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IIPPListViewWrapper
{
	private long dummy;

	[CLSCompliant(false)]
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	public struct ItemData
	{
		private long dummy;
	}
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IScriptSelectionListBoxWrapper
{
	private long dummy;

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[CLSCompliant(false)]
	public struct ItemData
	{
		private long dummy;
	}
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IScriptSelectionListBoxWrapperDataChange
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ITokenizerControlDataChange
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ITokenizerControlWrapper
{
	private long dummy;
}

/// <summary>
/// Declared as a plain struct, IUnknown here is not a managed interface; COM calls through it must
/// go through native code.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct IUnknown
{
	private long dummy;
}

/// <summary>
/// OpaqueRecord21 to OpaqueRecord27 are all 24 bytes yet distinct types, so a pointer to one does
/// not convert implicitly to a pointer to another.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct OpaqueRecord21
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct OpaqueRecord22
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct OpaqueRecord23
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct OpaqueRecord24
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct OpaqueRecord25
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct OpaqueRecord26
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct OpaqueRecord27
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct VUnknownImplementationExtensions
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _EXCEPTION_POINTERS
{
	private long dummy;
}

/// <summary>
/// _GUID and __s_GUID are both 16 bytes with int alignment but are distinct from each other and
/// from System.Guid, so none converts to another without an explicit reinterpretation.
/// </summary>
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID
{
	private int dummy;
}

/// <summary>
/// A Windows critical section must not be moved or copied once initialized, so this 40-byte record
/// is only meaningful at its native address.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct _RTL_CRITICAL_SECTION
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct _SInterfaceEntry
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
internal struct __s_GUID
{
	private int dummy;
}

/// <summary>
/// The RTTI and throw records hold int fields, giving int alignment, at sizes from 20 to 36 bytes.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
internal struct _s__RTTIBaseClassDescriptor2
{
	private int dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct _s__RTTIClassHierarchyDescriptor
{
	private int dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct _s__RTTICompleteObjectLocator2
{
	private int dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct _s__ThrowInfo
{
	private int dummy;
}

/// <summary>
/// OpaqueRecord28 to OpaqueRecord31 are 8 bytes each and, like the other records, interchangeable
/// only through explicit pointer casts.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct OpaqueRecord28
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct OpaqueRecord29
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct OpaqueRecord30
{
	private long dummy;
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct OpaqueRecord31
{
	private long dummy;
}

namespace ModuleLoading
{
	/// <summary>
	/// LanguageSupport shares its namespace with ModuleUninitializer and the load exceptions, but
	/// none of them refers to it.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct LanguageSupport
	{
		private long dummy;
	}
}

namespace ATL
{
	/// <summary>
	/// CAtlComModule takes 72 bytes; the other ATL records here range from 8 to 64 bytes.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 72)]
	internal struct CAtlComModule
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct OpaqueRecord32
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct OpaqueRecord33
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct IAtlStringMgr
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct _ATL_OBJMAP_CACHE
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 64)]
	internal struct _ATL_OBJMAP_ENTRY110
	{
		private long dummy;
	}
}

namespace BatchActionListBox
{
	/// <summary>
	/// Globals.gActionListBoxWrapper points at this type; declaring it in the same
	/// BatchActionListBox namespace lets that field name it without qualification.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	internal struct CBatchActionListBoxWrapper
	{
		private long dummy;
	}
}

namespace BatchPhotoListView
{
	/// <summary>
	/// Target of Globals.gPhotoListViewWrapper, 32 bytes like the other control wrappers except
	/// CIPPListViewWrapper.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	internal struct CBatchPhotoListViewWrapper
	{
		private long dummy;
	}
}

namespace BatchStepButtons
{
	/// <summary>
	/// Target of Globals.gBatchStepButtonsWrapper in the BatchStepButtons namespace.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	internal struct CBatchStepButtonsWrapper
	{
		private long dummy;
	}
}

namespace Gdiplus
{
	/// <summary>
	/// Gdiplus keeps this 16-byte FontFamily apart from the managed System.Drawing.FontFamily and
	/// the WPF FontFamily.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct FontFamily
	{
		private long dummy;
	}
}

namespace ScriptSelectionListBoxWrapper
{
	/// <summary>
	/// Target of Globals.gScriptSelectionListBoxWrapper; the namespace name matches the one its
	/// Globals class lives in.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	internal struct CScriptSelectionListBoxWrapper
	{
		private long dummy;
	}
}

namespace TokenizerControlWrapper
{
	/// <summary>
	/// Target of Globals.gTokenizerControlWrapper.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	internal struct CTokenizerControlWrapper
	{
		private long dummy;
	}
}

namespace nsIPPImageViewer
{
	/// <summary>
	/// None of the Globals classes refers to this image viewer wrapper; like the others it is 32
	/// bytes.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	internal struct CIPPImageViewerWrapper
	{
		private long dummy;
	}
}

namespace nsIPPListView
{
	/// <summary>
	/// CSCallBack stores a pointer to this type; at 48 bytes it is larger than the 32-byte control
	/// wrappers, so the two cannot be swapped.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	internal struct CIPPListViewWrapper
	{
		private long dummy;
	}
}

namespace std
{
	/// <summary>
	/// The std records are 8, 16 or 48 bytes; OpaqueRecord40 is the only 48-byte one.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord34
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord35
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord36
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord37
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct OpaqueRecord38
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct OpaqueRecord39
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	internal struct OpaqueRecord40
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct OpaqueRecord41
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord42
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord43
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord44
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord45
	{
		private long dummy;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct OpaqueRecord46
	{
		private long dummy;
	}
}
