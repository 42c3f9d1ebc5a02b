// Part of the StrangeIoC stand-in: the injection attributes, in the global namespace as the game uses them.
using System;

/// Marks a public property to be filled by the injection binder; an optional key picks a named binding.
[AttributeUsage(AttributeTargets.Property)]
public class Inject : Attribute
{
    public Inject()
    {
    }

    public Inject(object n)
    {
        key = n;
    }

    /// The binding name; BagOpeningMediator sets it as `[Inject(key = "Shop")]`.
    public object key { get; set; }
}

/// Marks a public method called once its object has been injected.
[AttributeUsage(AttributeTargets.Method)]
public class PostConstruct : Attribute
{
}
