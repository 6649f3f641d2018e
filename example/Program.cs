/*
 * Creates one BoxedValues holder by name, assigns it the given text and prints what the
 * StackValue surface answers for it.
 */
using System;
using System.Reflection;

public static class Program
{
	public static int Main(string[] args)
	{
		Type type = null;
		if (args.Length == 2)
		{
			type = typeof(BoxedValues).GetNestedType(args[0], BindingFlags.NonPublic);
		}
		if (type == null)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- <holder> <value>, holder one of:");
			foreach (Type nested in typeof(BoxedValues).GetNestedTypes(BindingFlags.NonPublic))
			{
				Console.Error.WriteLine("  " + nested.Name);
			}
			return 2;
		}

		// Each parameter gets its default (null gives zero for a value type), then Assign converts
		// the text by the holder's own rules.
		int count = type.GetConstructors()[0].GetParameters().Length;
		StackValue holder = (StackValue)Activator.CreateInstance(type, new object[count]);
		if (!Show("Assign", () => { holder.Assign(args[1]); return args[1]; }))
		{
			return 1;
		}
		Show("GetValue", holder.GetValue);
		Show("GetValueType", holder.GetValueType);
		Show("ToInt32", () => holder.ToInt32());
		Show("ToInt64", () => holder.ToInt64());
		Show("ToUInt32", () => holder.ToUInt32());
		Show("ToUInt16", () => holder.ToUInt16());
		Show("ToInt16", () => holder.ToInt16());
		Show("ToByte", () => holder.ToByte());
		Show("ToSByte", () => holder.ToSByte());
		Show("ToUInt64", () => holder.ToUInt64());
		Show("ToSingle", () => holder.ToSingle());
		Show("ToBoolean", () => holder.ToBoolean());
		Show("ToUIntPtr", () => holder.ToUIntPtr());
		AccessorBase stackValue = holder.ToStackValue();
		Console.WriteLine("ToStackValue: " + stackValue.GetType().Name + " " + stackValue.GetValue());
		return 0;
	}

	private static bool Show(string name, Func<object> read)
	{
		try
		{
			Console.WriteLine(name + ": " + read());
			return true;
		}
		catch (Exception error)
		{
			Console.WriteLine(name + ": " + error.GetType().Name + ": " + error.Message);
			return false;
		}
	}
}
