/*
 * The base of the holders already in stack form, whose ToStackValue is the holder itself.
 */
public abstract class AccessorBase : StackValue
{
	public override AccessorBase ToStackValue()
	{
		return this;
	}
}
