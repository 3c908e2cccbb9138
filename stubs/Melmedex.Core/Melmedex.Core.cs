// Stand-in for the Melmedex.Core host framework that Engineering Data runs in.
// The framework is not part of this project; this holds only the members that the project calls.
using System;
using System.Collections.Generic;

using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;

namespace Melmedex.Core.Locale
{
    public static class Message
    {
        public static string Format(string format, params object[] args)
        {
            return String.Format(format, args);
        }
    }
}

namespace Melmedex.Core.DataModel
{
    // A container of the project's data; only its identity counts
    public class DataContainerReference
    {
    }

    public class DataReference
    {
        public DataReference(DataContainerReference container)
        {
            Container = container;
            IsAlive = true;
        }

        public DataContainerReference Container { get; private set; }

        public bool IsAlive { get; set; }
    }
}

namespace Melmedex.Core.DataModel.ProjectSystem
{
    public class Project
    {
        public Project(params DataContainerReference[] containerColl)
        {
            _containerColl = new List<DataContainerReference>(containerColl);
        }

        public bool HasContainer(DataContainerReference container)
        {
            return _containerColl.Contains(container);
        }

        private readonly List<DataContainerReference> _containerColl;
    }
}

namespace Melmedex.Core.Commands
{
    public interface IQueryContext
    {
        Project Project { get; }
    }

    public class QueryContext : IQueryContext
    {
        public QueryContext(Project project)
        {
            Project = project;
        }

        public Project Project { get; private set; }
    }
}
