// Stand-in for the Windows Phone SDK's XAML parser, behind Application.LoadComponent: it reads the app's
// embedded XAML, creates the elements, registers each x:Name and hooks each event attribute to the method of
// that name on the root object. Literal values of the stand-ins' properties are applied; {StaticResource}
// finds only the XAML's own resources and {Binding x} reads x from the item of a template; the rest (layout,
// theme styles and brushes) is left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace WindowsPhone
{
	internal static class Xaml
	{
		static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
		static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows" };

		/// <summary>A piece of XAML with the root and resources of the file it was read from.</summary>
		internal sealed class Element
		{
			internal XElement Node;
			internal object Root;
			internal Dictionary<string, object> Resources;
			internal Dictionary<string, object> Names;

			internal object Create(object dataContext)
			{
				var created = Activator.CreateInstance(TypeOf(Node.Name));
				if (created is DataTemplate template)
				{
					// A template's names are its own per item, not the file's.
					template.Content = Part(Node.Elements().Single());
					template.Content.Names = null;
				}
				else
					Apply(created, dataContext);
				return created;
			}

			internal void Apply(object target, object dataContext)
			{
				foreach (var attribute in Node.Attributes().Where(a => !a.IsNamespaceDeclaration))
					Set(target, attribute, dataContext);
				foreach (var child in Node.Elements())
				{
					var part = Part(child);
					if (child.Name.LocalName.Contains('.'))
						part.SetProperty(target, child.Name.LocalName.Split('.')[1], dataContext);
					else
						((UIElement)target).AddChild((UIElement)part.Create(dataContext));
				}
			}

			/// <summary>A property element: resources are kept by name, lists filled, other properties set; layout is left out.</summary>
			void SetProperty(object target, string name, object dataContext)
			{
				var property = target.GetType().GetProperty(name);
				if (property == null && name != "Resources")
					return;
				foreach (var child in Node.Elements())
				{
					var value = Part(child).Create(dataContext);
					var key = (string)child.Attribute(X + "Name") ?? (string)child.Attribute(X + "Key");
					if (name == "Resources")
						Resources[key] = value;
					else if (property.GetValue(target) is IList list)
						list.Add(value);
					else
						property.SetValue(target, value);
					if (key != null && Names != null)
						Names[key] = value;
				}
			}

			void Set(object target, XAttribute attribute, object dataContext)
			{
				var text = attribute.Value;
				if (attribute.Name == X + "Name")
				{
					if (Names != null)
						Names[text] = target;
					if (target is FrameworkElement named)
						named.Name = text;
					return;
				}
				if (attribute.Name.Namespace != XNamespace.None || attribute.Name.LocalName.Contains('.'))
					return;
				var type = target.GetType();
				var handlerEvent = type.GetEvent(attribute.Name.LocalName);
				if (handlerEvent != null)
				{
					var method = Root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					handlerEvent.AddEventHandler(target, method.CreateDelegate(handlerEvent.EventHandlerType, Root));
					return;
				}
				var property = type.GetProperty(attribute.Name.LocalName);
				if (property == null || !property.CanWrite)
					return;
				object value;
				if (text.StartsWith("{Binding "))
					value = dataContext?.GetType().GetProperty(Inner(text)).GetValue(dataContext);
				else if (text.StartsWith("{StaticResource "))
				{
					if (!Resources.TryGetValue(Inner(text), out value))
						return;
				}
				else if (property.PropertyType == typeof(string) || property.PropertyType == typeof(object))
					value = text;
				else if (property.PropertyType.IsEnum)
					value = Enum.Parse(property.PropertyType, text);
				else if (property.PropertyType == typeof(bool) || property.PropertyType == typeof(bool?))
					value = bool.Parse(text);
				else
					return;
				property.SetValue(target, value);
			}

			/// <summary>A child node, read in the same file.</summary>
			Element Part(XElement node) => new Element { Node = node, Root = Root, Resources = Resources, Names = Names };

			static string Inner(string markup) => markup.Substring(markup.IndexOf(' ') + 1).TrimEnd('}').Trim();
		}

		internal static void LoadComponent(object component, Uri resourceLocator)
		{
			var path = resourceLocator.OriginalString.Split(";component/")[1];
			var root = new Element
			{
				Node = Read(component.GetType().Assembly, path).Root,
				Root = component,
				Resources = new Dictionary<string, object>(),
				Names = new Dictionary<string, object>(),
			};
			if (component is FrameworkElement element)
				element.NameScope = root.Names;
			root.Apply(component, null);
		}

		/// <summary>The class that a XAML file of the app declares with x:Class.</summary>
		internal static Type ClassOf(Assembly app, string path) => app.GetType((string)Read(app, path).Root.Attribute(X + "Class"), true);

		internal static XDocument Read(Assembly app, string path)
		{
			using (var stream = app.GetManifestResourceStream(path) ?? throw new FileNotFoundException("not in the app: " + path))
				return XDocument.Load(stream);
		}

		static Type TypeOf(XName name)
		{
			var clr = name.NamespaceName.StartsWith("clr-namespace:") ? name.NamespaceName.Substring(14).Split(';')[0] : null;
			var assembly = typeof(Xaml).Assembly;
			foreach (var ns in clr != null ? new[] { clr } : PresentationNamespaces)
				if (assembly.GetType(ns + "." + name.LocalName) is Type type)
					return type;
			throw new InvalidOperationException("The phone stand-in has no element " + name);
		}
	}
}
