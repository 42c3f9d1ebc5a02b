// Part of the StrangeIoC stand-in: binds commands to signals; each dispatch runs a new instance of each command.
using System;
using System.Collections.Generic;
using System.Reflection;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.impl
{
    public class CommandBinder
    {
        private readonly InjectionBinder _injectionBinder;
        private readonly Dictionary<Type, CommandBinding> _bindings = new Dictionary<Type, CommandBinding>();

        public CommandBinder(InjectionBinder injectionBinder)
        {
            _injectionBinder = injectionBinder;
        }

        /// Binds the signal as an injectable singleton too, unless it is bound already.
        public CommandBinding Bind<TSignal>() where TSignal : BaseSignal
        {
            var key = typeof(TSignal);
            CommandBinding binding;
            if (_bindings.TryGetValue(key, out binding))
                return binding;
            binding = new CommandBinding();
            _bindings[key] = binding;
            if (_injectionBinder.GetBinding(key, null) == null)
                _injectionBinder.Bind(key).ToSingleton();
            var signal = (BaseSignal)_injectionBinder.GetInstance(key);
            signal.AddListener((s, args) => Run(binding, (BaseSignal)s, args));
            return binding;
        }

        /// Each command: made, given the payload values by their types, injected, executed.
        private void Run(CommandBinding binding, BaseSignal signal, object[] args)
        {
            var types = signal.PayloadTypes;
            foreach (var commandType in binding.Commands.ToArray())
            {
                var command = (Command)Activator.CreateInstance(commandType, true);
                var given = new List<PropertyInfo>();
                var used = new bool[args.Length];
                foreach (var point in Injector.GetPoints(commandType))
                {
                    if (point.Value != null)
                        continue;
                    for (int i = 0; i < args.Length; i++)
                        if (!used[i] && types[i] == point.Key.PropertyType)
                        {
                            point.Key.SetValue(command, args[i]);
                            used[i] = true;
                            given.Add(point.Key);
                            break;
                        }
                }
                _injectionBinder.injector.Inject(command, given);
                command.Execute();
            }
        }
    }

    /// To<C>() adds a command; several run in the order given.
    public class CommandBinding
    {
        internal readonly List<Type> Commands = new List<Type>();

        public CommandBinding To<TCommand>() where TCommand : Command
        {
            Commands.Add(typeof(TCommand));
            return this;
        }
    }
}
