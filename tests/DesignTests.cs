using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALDALOR.Instruments.AGauge;
using GALDALOR.Instruments.Common;
using Microsoft.CSharp;
using Xunit;

namespace AGauge.Tests
{
	public class DesignTests
	{
		// A forms designer's loader: an empty Form1 in, the generated code out.
		class Loader : CodeDomDesignerLoader, ITypeResolutionService
		{
			public string Code;
			protected override CodeDomProvider CodeDomProvider { get { return new CSharpCodeProvider(); } }
			protected override ITypeResolutionService TypeResolutionService { get { return this; } }

			protected override CodeCompileUnit Parse()
			{
				var form = new CodeTypeDeclaration("Form1");
				form.BaseTypes.Add(typeof(Form));
				form.Members.Add(new CodeMemberMethod { Name = "InitializeComponent" });
				var unit = new CodeCompileUnit();
				unit.Namespaces.Add(new CodeNamespace("Design"));
				unit.Namespaces[0].Types.Add(form);
				return unit;
			}

			protected override void Write(CodeCompileUnit unit)
			{
				var code = new System.IO.StringWriter();
				CodeDomProvider.GenerateCodeFromCompileUnit(unit, code, new CodeGeneratorOptions());
				Code = code.ToString();
			}

			public Type GetType(string name, bool throwOnError, bool ignoreCase)
			{
				return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false, ignoreCase)).FirstOrDefault(t => t != null);
			}

			public Type GetType(string name) { return GetType(name, false, false); }
			public Type GetType(string name, bool throwOnError) { return GetType(name, throwOnError, false); }
			public Assembly GetAssembly(AssemblyName name) { return null; }
			public Assembly GetAssembly(AssemblyName name, bool throwOnError) { return null; }
			public string GetPathOfAssembly(AssemblyName name) { return null; }
			public void ReferenceAssembly(AssemblyName name) { }
		}

		Loader _loader = new Loader();
		IDesignerHost _host;
		GALDALOR.Instruments.AGauge.AGauge _gauge;
		AngularScale _scale;
		Needle _needle;

		public DesignTests()
		{
			var surface = new DesignSurface();
			surface.BeginLoad(_loader);
			_host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
			_gauge = (GALDALOR.Instruments.AGauge.AGauge)_host.CreateComponent(typeof(GALDALOR.Instruments.AGauge.AGauge));
			((Form)_host.RootComponent).Controls.Add(_gauge);
			_scale = _gauge.Scales.Create();
			_needle = _scale.Needles.Create();
		}

		static void Call(object target, string method, params object[] args)
		{
			typeof(System.Windows.Forms.Design.ControlDesigner).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		[Fact]
		public void DesignerListsTheGaugesObjectsExceptWhileDragging()
		{
			AngularTick tick = _scale.Ticks.Create();
			Annular annular = _scale.Annulars.Create();
			Caption caption = _gauge.Captions.Create();
			var designer = (AGaugeDesigner)_host.GetDesigner(_gauge);
			Assert.Equal(new object[] { caption, _scale, _needle, annular, tick }, designer.AssociatedComponents.Cast<object>());
			Assert.Equal(_scale.Site.Container, _host.Container);
			Call(designer, "OnMouseDragBegin", 10, 10);
			Assert.Empty(designer.AssociatedComponents);
			Call(designer, "OnMouseDragEnd", false);
			Assert.Equal(5, designer.AssociatedComponents.Count);
		}

		[Fact]
		public void GaugeSerializerWritesTheGaugeAndClearsItsDirtyFlag()
		{
			FieldInfo dirty = typeof(BaseControl).GetField("_dirty", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True((bool)dirty.GetValue(_gauge));
			_loader.Flush();
			Assert.Contains("this.aGauge1 = new GALDALOR.Instruments.AGauge.AGauge();", _loader.Code);
			Assert.False((bool)dirty.GetValue(_gauge));
		}

		[Fact]
		public void NeedleSerializerWritesWidthLengthValueAndTail()
		{
			_needle.Width = 0.2f;
			_needle.Length = 0.9f;
			_needle.Value = 3;
			_needle.Tail = 0.1f;
			_loader.Flush();
			foreach(string statement in new[] { "Width = 0.2F;", "Length = 0.9F;", "Value = 3D;", "Tail = 0.1F;" })
				Assert.Contains("this.needle1." + statement, _loader.Code);
		}
	}
}
