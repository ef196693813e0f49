/*
 * Turns an ElementNode tree into BSON through a BsonWriter, with Append walking the tree
 * recursively and GetResult returning the writer's bytes. Without a supplied writer, Serialize
 * creates one and wraps the tree in its own top-level document; with one, it only appends, leaving
 * the document's start and end to the caller.
 */
#pragma warning disable

#region IMPORTED NAMESPACES

using System;

#endregion

namespace MongoDbProvider
{
	internal sealed class BsonDocumentWriter : ISink
	{
		BsonWriter destination;

		protected internal BsonDocumentWriter()
			: this(null)
		{

		}

		protected internal BsonDocumentWriter(BsonWriter destination)
		{
			this.destination = destination;
		}

		public void Serialize(ElementNode element)
		{
			// After this branch runs, destination is set, so a later call takes the else branch
			// and appends to the same writer.
			if (null == destination)
			{
				destination = new BsonWriter(null);
				destination.WriteStartDocument();
				Append(element, destination);
				destination.CloseCurrent();
			}
			else
			{
				Append(element, destination);
			}
		}

		public object GetResult()
		{
			object returnValue;
			returnValue = destination.ToByteArray();
			return returnValue;
		}

		private static void Append(ElementNode element, BsonWriter destination)
		{
			// The low byte of Type picks the case while the full Type is written; a type with no
			// case writes nothing.
			switch (element.Type & 0xff)
			{
				case 3:
				case 4:
					// An unnamed container, such as the root, adds no element of its own, so its
					// children land in the current scope.
					if (null != element.Name)
					{
						destination.WriteStartElement(element.Name, (int)element.Type);
					}

					for (int i = 0; i < element.GetChildCount(); i++)
					{
						ElementNode e = element.GetChild(i);
						Append(e, destination);
					}

					if (null != element.Name)
					{
						destination.CloseElement();
					}
					break;

				case 1:
				case 2:
				case 8:
				case 9:
				case 16:
				case 18:
					destination.WriteStartElement(element.Name, (int)element.Type);
					// Concatenating with the empty string turns a null value into an empty string
					// before it is interned.
					destination.SetValue(string.Intern(String.Empty + element.Value));
					destination.CloseElement();
					break;

				case 5:
					destination.WriteStartElement(element.Name, (int)element.Type);
					destination.SetValue(string.Intern(String.Empty + element.Value));
					destination.CloseElement();
					break;

				case 7:
					destination.WriteStartElement(element.Name, (int)element.Type);
					destination.SetValue(string.Intern(String.Empty + element.Value));
					destination.CloseElement();
					break;

				case 10:
					destination.WriteStartElement(element.Name, (int)element.Type);
					destination.CloseElement();
					break;

				case 11:
					destination.WriteStartElement(element.Name, (int)element.Type);
					destination.SetValue((string)element.Value);
					destination.CloseElement();
					break;
			}
		}
	}
}
