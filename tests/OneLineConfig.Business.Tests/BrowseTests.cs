/*
 * Checks how the project groups items for browsing: the page and type hierarchies, the queries
 * each node carries, the combined state those queries give after validation, and the
 * RecommendRedesign hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OneLineConfig.Business;
using Xunit;

namespace OneLineConfig.Business.Tests
{
    /// <summary>
    /// Hierarchies, queries and the redesign hint.
    /// </summary>
    public class BrowseTests
    {
        private readonly ProjectOneLine _project = new ProjectOneLine("Plant");

        public BrowseTests()
        {
            Kinds.DefineAll();
        }

        /// <summary>
        /// Flattens a hierarchy into Name(child,child) text so a whole tree can be compared as one
        /// string; a leaf prints its bare name.
        /// </summary>
        private static string Describe(ProjectHierarchy node) =>
            node.Name + (node.Children.Count == 0 ? string.Empty : "(" + string.Join(",", node.Children.Select(Describe)) + ")");

        [Fact]
        public void Hierarchies_GroupItemsByPageAndTypeWithWorkingQueries()
        {
            _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1");
            _project.Add<Source>("SRC", 2, "P1", "SrcNum", "1", "BusbarNum", "1", "Active", "G1");
            _project.Add<Busbar>("BUS", 1, "P2", "BusbarNum", "x");
            _project.Add<Transformer>("XFR", 2, "P2", "SimSrcNum", "1", "SimSrcNum2", "1", "SrcBusbarNum", "1", "DestBusbarNum", "2");
            _project.Validate();

            var byPage = _project.GetHierarchyByPage();
            var byType = _project.GetHierarchyByType();

            // The root is Summary. By page, each page holds one node per kind on it; by type, each
            // kind holds one node per page.
            Assert.Equal("Summary(P1(Busbars,Sources),P2(Busbars,Transformers))", Describe(byPage));
            Assert.Equal("Summary(Busbars(P1,P2),Sources(P1),Transformers(P2))", Describe(byType));
            var p2Busbars = byPage.Children[1].Children[0];
            Assert.Equal("P2", Assert.Single(_project.GetGeniesBy(p2Busbars.Queries)).PageName);
            // P2's busbar number x makes that node Error. The Busbars node by type is Error too,
            // because it also covers P2, while P1 on its own is Good.
            Assert.Equal(GenieState.Error, _project.GetGenieStateBy(p2Busbars.Queries));
            Assert.Equal(GenieState.Good, _project.GetGenieStateBy(byPage.Children[0].Queries));
            Assert.Equal(GenieState.Error, _project.GetGenieStateBy(byType.Children[0].Queries));
            Assert.Equal(4, _project.GetGeniesBy(null).Count());
            // Available sources cover both the source and the transformer, in that order;
            // GetGeniesBy with null queries returns every item.
            Assert.Equal(new ABasicProperties[] { _project.Sources[0], _project.Transformers[0] }, _project.GetGeniesByAvailableSources());
        }

        [Fact]
        public void GetGenieStateBy_IsErrorWhenNothingMatches()
        {
            _project.Add<Busbar>("BUS", 1, "P1", "BusbarNum", "1");
            _project.Validate();
            var queries = new List<Func<ABasicProperties, bool>> { x => x.PageName == "P9" };

            Assert.Empty(_project.GetGeniesBy(queries));
            // A query that matches nothing yields Error rather than Good.
            Assert.Equal(GenieState.Error, _project.GetGenieStateBy(queries));
        }

        [Fact]
        public void RecommendRedesign_WhenFewItemsAreNumberedOrNoActiveIsSet()
        {
            Assert.False(_project.RecommendRedesign);
            _project.Add<Breaker>("CB", 1, "P1", "BkrNum", "1");
            _project.Add<Source>("SRC", 2, "P1", "SrcNum", "x", "Active", "G");
            _project.Add<ATS>("ATS", 3, "P1", "BkrNum1", "2");
            // The hint turns on with a breaker, a source numbered x and an ATS with only BkrNum1.
            // It turns off once BkrNum2 is set, and on again when the source's Active is cleared.
            Assert.True(_project.RecommendRedesign);

            _project.ATSs[0].SetProperty("BkrNum2", "3");
            Assert.False(_project.RecommendRedesign);

            _project.Sources[0].SetProperty("Active", "");
            Assert.True(_project.RecommendRedesign);
        }
    }
}
