/*
 * Specifies DependencyContainer through xUnit facts. They cover binding resolve types to a given
 * instance, a lazily built class or a factory, and the reserved resolver types. They also cover
 * child containers that fall back to their parent, disposal of what the container built, building
 * objects with extra arguments, and injection through methods marked Construct. The nested types
 * serve as binding and injection targets. Each fact makes its own container, so no bindings carry
 * over from one fact to another.
 */
using System;
using System.Collections.Generic;
using Core.Dependency;
using Core.Factory;
using Xunit;

namespace Core.Tests
{
    public class DependencyTests
    {
        public interface IClock { int Now { get; } }
        public interface ITimer { }
        public interface ISource { }

        /// <summary>
        /// Clock implements three interfaces so that one class can be bound under several resolve
        /// types. Now defaults to 42, so a container-built Clock can be told apart from the one
        /// Maker makes with 7. Disposed shows which instances the container disposed.
        /// </summary>
        public class Clock : IClock, ITimer, ISource, IDisposable
        {
            public int Now { get; set; } = 42;
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }

        public class Reporter
        {
            public readonly IClock Clock;
            public Reporter(IClock clock) => Clock = clock;
            public int Report() => Clock.Now;
        }

        /// <summary>
        /// None of Pair's three parameter types is bound where Pair is built, so every value must
        /// come from the arguments passed to Create.
        /// </summary>
        public class Pair
        {
            public readonly string Text;
            public readonly Clock Clock;
            public readonly Uri Uri;
            public Pair(string text, Clock clock, Uri uri) { Text = text; Clock = clock; Uri = uri; }
        }

        [Fact]
        public void Create_BuildsClassThroughInterfaceBoundInContainer()
        {
            using var container = new DependencyContainer();
            container.Bind<IClock>().To<Clock>();

            var reporter = container.Create<Reporter>();

            Assert.Equal(42, reporter.Report());
            // The Clock injected into Reporter is the same instance that Resolve returns, so a
            // To<Clock> binding yields one shared instance rather than a new one per consumer.
            Assert.Same(container.Resolve<IClock>(), reporter.Clock);
        }

        [Fact]
        public void Bind_ToInstanceLazyClassOrFactory_Resolves()
        {
            using var container = new DependencyContainer();
            var clock = new Clock();
            container.Bind<IClock>().To(clock);
            // Both resolve types in one Bind call share a single built Clock, which is a different
            // object from the given clock bound to IClock.
            container.Bind<ITimer, ISource>().To<Clock>();
            var factoryCalls = 0;
            container.Bind<Reporter>().To(() => { factoryCalls++; return new Reporter(clock); });
            container.Bind(typeof(Uri)).To(new Uri("http://localhost/"));

            Assert.Same(clock, container.Resolve<IClock>());
            Assert.Same(container.Resolve<ITimer>(), container.Resolve<ISource>());
            Assert.NotSame(clock, container.Resolve<ITimer>());
            Assert.Same(container.Resolve<Reporter>(), container.Resolve<Reporter>());
            // Reporter is resolved twice but the factory runs once, so the factory's result is
            // kept and handed out again.
            Assert.Equal(1, factoryCalls);
            Assert.True(container.TryResolve(out Uri uri));
            Assert.Equal("localhost", uri.Host);
        }

        [Fact]
        public void Bind_ThreeResolveTypes_ShareOneLazyInstance()
        {
            using var container = new DependencyContainer();
            container.Bind<IClock, ITimer, ISource>().To<Clock>();

            // Resolving any one of the three types first builds the single instance that the other
            // two then return.
            var clock = container.Resolve<ISource>();

            Assert.Same(clock, container.Resolve<IClock>());
            Assert.Same(clock, container.Resolve<ITimer>());
        }

        [Fact]
        public void Bind_SameResolveTypeTwice_Throws()
        {
            using var container = new DependencyContainer();
            container.Bind<IClock>().To(new Clock());
            container.Bind<ITimer>().To<Clock>();

            // Once a resolve type is bound, binding it again throws ArgumentException in every
            // binding form, whether the first binding was a given instance or a lazily built
            // class.
            Assert.Throws<ArgumentException>(() => container.Bind<IClock>().To(new Clock()));
            Assert.Throws<ArgumentException>(() => container.Bind<IClock>().To<Clock>());
            Assert.Throws<ArgumentException>(() => container.Bind<ITimer>().To<Clock>());
        }

        [Fact]
        public void ReservedTypes_CannotBeBound_AndResolveToContainer()
        {
            using var container = new DependencyContainer();

            // IFactory and IDependencyResolver are reserved. Binding either one alone, inside a
            // multi-type Bind, or by Type throws, and both resolve to the container itself.
            Assert.Throws<ArgumentException>(() => container.Bind<IFactory>());
            Assert.Throws<ArgumentException>(() => container.Bind<IClock, IDependencyResolver>());
            Assert.Throws<ArgumentException>(() => container.Bind(typeof(IFactory)));
            Assert.Same(container, container.Resolve<IDependencyResolver>());
            Assert.Same(container, container.Resolve<IFactory>());
        }

        [Fact]
        public void Resolve_Unbound_ThrowsWhileTryResolveAnswersFalse()
        {
            using var container = new DependencyContainer();

            // For an unbound type, Resolve throws InvalidOperationException, while TryResolve
            // returns false and sets its out value to null.
            Assert.Throws<InvalidOperationException>(() => container.Resolve<IClock>());
            Assert.False(container.TryResolve(out IClock clock));
            Assert.Null(clock);
        }

        [Fact]
        public void ChildContainer_ResolvesThroughParent_AndItsOwnBindingHidesParents()
        {
            using var parent = new DependencyContainer();
            var parentClock = new Clock();
            parent.Bind<IClock>().To(parentClock);
            parent.Bind<ITimer>().To(parentClock);
            // The child has no ITimer binding of its own, so that lookup falls through to the
            // parent. The child's own IClock binding hides the parent's only inside the child.
            var child = parent.CreateChildContainer();
            var childClock = new Clock();
            child.Bind<IClock>().To(childClock);

            Assert.Same(childClock, child.Resolve<IClock>());
            Assert.Same(parentClock, child.Resolve<ITimer>());
            Assert.Same(parentClock, parent.Resolve<IClock>());
        }

        [Fact]
        public void Dispose_DisposesBuiltInstancesAndChildren_NotGivenOnes()
        {
            // The container is not in a using statement, because the fact disposes it explicitly
            // and then checks that later use fails.
            var container = new DependencyContainer();
            var given = new Clock();
            container.Bind<IClock>().To(given);
            container.Bind<ITimer>().To<Clock>();
            // Resolving the lazy ITimer binding builds a Clock that the container owns, unlike the
            // given Clock bound on the line above.
            var built = (Clock)container.Resolve<ITimer>();
            var child = container.CreateChildContainer();

            // Only the built Clock is disposed, not the given one. The child is disposed along
            // with its parent, so its Resolve throws ObjectDisposedException.
            container.Dispose();

            Assert.True(built.Disposed);
            Assert.False(given.Disposed);
            Assert.Throws<ObjectDisposedException>(() => child.Resolve<IClock>());
            Assert.Throws<ObjectDisposedException>(() => container.Resolve<IClock>());
            Assert.Throws<ObjectDisposedException>(() => container.Bind<IClock>());
            Assert.Throws<ObjectDisposedException>(() => container.Create<Reporter>());
        }

        [Fact]
        public void Create_WithArguments_SeesThemOnlyWhileBuilding()
        {
            using var container = new DependencyContainer();
            container.Bind<IClock>().To<Clock>();
            var clock = new Clock();

            var built = (Reporter)container.Create(typeof(Reporter));
            // An argument passed to Create takes precedence over the container's IClock binding
            // for Reporter's IClock parameter.
            var reporter = (Reporter)container.Create<IClock>(typeof(Reporter), clock);
            var pair = container.Create<Pair, string, Clock, Uri>("text", clock, new Uri("http://localhost/"));

            Assert.Same(container.Resolve<IClock>(), built.Clock);
            Assert.Same(clock, reporter.Clock);
            Assert.Same(clock, container.Create<Reporter, IClock>(clock).Clock);
            Assert.Equal("text", pair.Text);
            Assert.Same(clock, pair.Clock);
            // Arguments are seen only while building; afterwards neither string nor Clock can be
            // resolved from the container.
            Assert.False(container.TryResolve(out string _));
            Assert.False(container.TryResolve(out Clock _));
        }

        [Fact]
        public void Create_NullArgument_Throws()
        {
            using var container = new DependencyContainer();

            // A null extra argument throws ArgumentNullException in both the generic form and the
            // Type form of Create.
            Assert.Throws<ArgumentNullException>(() => container.Create<Reporter, IClock>(null));
            Assert.Throws<ArgumentNullException>(() => container.Create<IClock, string>(typeof(Reporter), new Clock(), null));
        }

        // Injection targets.

        public class Base
        {
            public readonly List<string> Calls = new List<string>();
            [Construct] protected void BaseInit(IClock clock) => Calls.Add("BaseInit " + clock.Now);
            [Construct] protected virtual void Setup() => Calls.Add("Base.Setup");
        }

        /// <summary>
        /// Derived overrides Setup and adds Init. Injection makes three calls: BaseInit, then Setup
        /// once in its overriding form, then Init. Base-class methods run before the derived
        /// class's own methods.
        /// </summary>
        public class Derived : Base
        {
            [Construct] private void Init(ITimer timer) => Calls.Add("Init");
            [Construct] protected override void Setup() => Calls.Add("Derived.Setup");
        }

        public class WithArguments
        {
            public object[] Received;
            /// <summary>
            /// None of Init's parameter types is bound, so Inject must be given all three values;
            /// with only the string it throws InvalidOperationException.
            /// </summary>
            [Construct] private void Init(string text, Clock clock, Uri uri) => Received = new object[] { text, clock, uri };
        }

        public class Widget
        {
            public IClock Clock;
            [Construct] private void Init(IClock clock) => Clock = clock;
        }

        /// <summary>
        /// MakeClock's out value, a Clock whose Now is 7, reaches the Widget returned by MakeWidget
        /// and each Widget in the list from MakeWidgets. That value is never registered in the
        /// container. PlainInit, which has no parameters, runs as well.
        /// </summary>
        public class Maker
        {
            public bool Plain;
            public Widget Widget;
            public List<Widget> Widgets;
            [Construct] private void MakeClock(out IClock clock) => clock = new Clock { Now = 7 };
            [Construct] private void PlainInit() => Plain = true;
            [Construct] private Widget MakeWidget() => Widget = new Widget();
            [Construct] private List<Widget> MakeWidgets() => Widgets = new List<Widget> { new Widget(), new Widget() };
        }

        [Fact]
        public void Inject_CallsConstructMethodsOnce_BaseFirst_WithResolvedArguments()
        {
            using var container = new DependencyContainer();
            container.Bind<IClock, ITimer>().To<Clock>();
            var target = new Derived();

            container.Inject(target);

            Assert.Equal(3, target.Calls.Count);
            Assert.Equal("BaseInit 42", target.Calls[0]);
            Assert.Equal("Derived.Setup", target.Calls[1]);
            Assert.Equal("Init", target.Calls[2]);
        }

        [Fact]
        public void Inject_WithExtraArguments_PassesThem()
        {
            using var container = new DependencyContainer();
            var target = new WithArguments();
            var clock = new Clock();
            var uri = new Uri("http://localhost/");

            container.Inject(target, "text", clock, uri);

            Assert.Equal(new object[] { "text", clock, uri }, target.Received);
            Assert.Throws<InvalidOperationException>(() => container.Inject(new WithArguments(), "text"));
            Assert.Throws<ArgumentNullException>(() => container.Inject(null, "text"));
        }

        [Fact]
        public void Inject_OutValueReachesReturnedObjectAndEachListItem_BesidePlainMethods()
        {
            using var container = new DependencyContainer();
            var target = new Maker();

            container.Inject(target);

            Assert.True(target.Plain);
            Assert.Equal(7, target.Widget.Clock.Now);
            Assert.Equal(2, target.Widgets.Count);
            Assert.All(target.Widgets, widget => Assert.Equal(7, widget.Clock.Now));
            Assert.False(container.TryResolve(out IClock _));
        }

        [Fact]
        public void InjectAll_TriesEveryTarget_AndThrowsAllFailuresTogether()
        {
            using var container = new DependencyContainer();
            container.Bind<IClock>().To(new Clock());
            var good = new Widget();

            // Injection is attempted on every target. The two WithArguments targets fail for lack
            // of arguments, yet the Widget between them still gets its Clock. The two failures are
            // thrown together as one AggregateException.
            var exception = Assert.Throws<AggregateException>(
                () => container.InjectAll(new object[] { new WithArguments(), good, new WithArguments() }));

            Assert.Equal(2, exception.InnerExceptions.Count);
            Assert.All(exception.InnerExceptions, e => Assert.IsType<InvalidOperationException>(e));
            Assert.NotNull(good.Clock);
        }
    }
}
