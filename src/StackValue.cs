/*
 * The one conversion surface of the value holders in BoxedValues. Each holder overrides the
 * conversions it offers; any other one throws InvalidCastException here.
 */
using System;

public abstract class StackValue
{
	public abstract object GetValue();

	public abstract void Assign(object value);

	public abstract StackValue Duplicate();

	public abstract AccessorBase ToStackValue();

	public virtual Type GetValueType()
	{
		return GetValue().GetType();
	}

	public virtual TypeCode GetTypeCode()
	{
		return Type.GetTypeCode(GetValueType());
	}

	public virtual int ToInt32()
	{
		throw new InvalidCastException();
	}

	public virtual long ToInt64()
	{
		throw new InvalidCastException();
	}

	public virtual uint ToUInt32()
	{
		throw new InvalidCastException();
	}

	public virtual ushort ToUInt16()
	{
		throw new InvalidCastException();
	}

	public virtual short ToInt16()
	{
		throw new InvalidCastException();
	}

	public virtual byte ToByte()
	{
		throw new InvalidCastException();
	}

	public virtual sbyte ToSByte()
	{
		throw new InvalidCastException();
	}

	public virtual ulong ToUInt64()
	{
		throw new InvalidCastException();
	}

	public virtual float ToSingle()
	{
		throw new InvalidCastException();
	}

	public virtual bool ToBoolean()
	{
		throw new InvalidCastException();
	}

	public virtual UIntPtr ToUIntPtr()
	{
		throw new InvalidCastException();
	}

	public unsafe virtual void* ToPointer()
	{
		throw new InvalidCastException();
	}

	/// <summary>
	/// Without checkOverflow the To* member for the type's TypeCode answers, so values wrap as its
	/// cast does. With checkOverflow, and for types no To* member answers, Convert.ChangeType
	/// converts the held value and throws OverflowException where it does not fit.
	/// </summary>
	public virtual object ConvertTo(Type type, bool checkOverflow)
	{
		if (!checkOverflow)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean:
					return ToBoolean();
				case TypeCode.SByte:
					return ToSByte();
				case TypeCode.Byte:
					return ToByte();
				case TypeCode.Int16:
					return ToInt16();
				case TypeCode.UInt16:
					return ToUInt16();
				case TypeCode.Int32:
					return ToInt32();
				case TypeCode.UInt32:
					return ToUInt32();
				case TypeCode.Int64:
					return ToInt64();
				case TypeCode.UInt64:
					return ToUInt64();
				case TypeCode.Single:
					return ToSingle();
			}
		}
		return Convert.ChangeType(GetValue(), type);
	}
}
