/*
 * Holds one project's genies in per-type lists, renumbers them, checks them, groups them for
 * display and saves them. AddGenie fills the lists. AutoNumberAll then numbers breakers (a counter
 * shared with ATSs), then sources with the transformer links to them, then meters, and busbars
 * last. Each of these steps changes numbers in place through SetProperty and logs every visible
 * change as an UpdatedGenie. Busbar and transformer-source numbering work in three passes: links
 * are shifted far above any real number, then moved to the new numbers, and any link still shifted
 * at the end is given a fresh number or put back from a snapshot. Validate runs each genie's own
 * checks before the cross-type bus checks, which read IsValid. SaveConfiguration clears the change
 * log and writes every genie to CSV.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OneLineConfig.Business
{
    /// <summary>
    /// The counters, snapshots and logs are instance fields, so numbering calls on one instance
    /// affect each other, and the logs persist until SaveConfiguration empties them.
    /// </summary>
    public class ProjectOneLine
    {
        /// <summary>
        /// Last busbar number handed out. Only a resetting AutoNumberBusbars call sets it back to
        /// 0. The busbar pass and the finalize pass share it, so leftover links are numbered after
        /// every busbar.
        /// </summary>
        private int _NextBusbar = 0;

        /// <summary>
        /// Last breaker number handed out. Breakers and both breaker slots of each ATS share it, so
        /// ATS numbers continue where breaker numbers stop. AutoNumberBreakers sets it back to 0 on
        /// every call.
        /// </summary>
        private int _NextBreaker = 0;

        /// <summary>
        /// Last source number handed out. Sources and transformer source links that need fresh
        /// numbers share it, and every AutoNumberSourceIDs call sets it back to 0.
        /// </summary>
        private int _NextSource = 0;

        /// <summary>
        /// Last meter number handed out; every AutoNumberMeters call sets it back to 0.
        /// </summary>
        private int _NextMeter = 0;

        /// <summary>
        /// Running log of every recorded change from the AutoNumber methods; it grows across calls
        /// until SaveConfiguration clears it.
        /// </summary>
        private readonly List<UpdatedGenie> _updatedGenies = new List<UpdatedGenie>();
        /// <summary>
        /// Changes handed in at the last SaveConfiguration call; each save replaces them rather
        /// than merging.
        /// </summary>
        private readonly List<UpdatedGenie> _savedGenies = new List<UpdatedGenie>();

        /// <summary>
        /// Added to every busbar link before busbar renumbering, so old link values sit far above
        /// any new busbar number. A link is treated as still shifted while it is at or above this
        /// value. A link of -1, for example, becomes 1000000 and stays below it.
        /// </summary>
        private const int BUSBAR_OFFSET = 1000001;
        /// <summary>
        /// Same shift for transformer source links. FixTransformerInvalidIDs tests strictly above
        /// it, so a link that was 0, shifted to exactly this value, is not renumbered there. Unless
        /// a source pass moves it, FinalizeSourceIDOffsets later puts it back to 0.
        /// </summary>
        private const int SOURCE_OFFSET = 1000001;

        /// <summary>
        /// Snapshot of each non-busbar genie's bus links, taken just before they are shifted and
        /// keyed by page and AN number. The finalize passes use it to put back links that nothing
        /// renumbered. It is cleared at the start of each resetting busbar run.
        /// </summary>
        private readonly List<OriginalValues> _originalBusbarValues = new List<OriginalValues>();
        /// <summary>
        /// Snapshot of each transformer's two source links before shifting; it is cleared and
        /// refilled on every AutoNumberSourceIDs call.
        /// </summary>
        private readonly List<OriginalValues> _originalSourceValues = new List<OriginalValues>();

        /// <summary>
        /// Starts with every genie list empty, so the counts, queries and numbering below work
        /// before any AddGenie call.
        /// </summary>
        public ProjectOneLine(string name)
        {
            ProjectName = name;

            ATSs = new List<ATS>();
            Busbars = new List<Busbar>();

            Breakers = new List<Breaker>();
            Sources = new List<Source>();
            Meters = new List<Meter>();
            Transformers = new List<Transformer>();
        }

        public string ProjectName { get; set; }
        public List<ATS> ATSs { get; set; }
        public List<Busbar> Busbars { get; set; }
        public List<Breaker> Breakers { get; set; }

        public List<Source> Sources { get; set; }

        public List<Meter> Meters { get; set; }

        public List<Transformer> Transformers { get; set; }

        /// <summary>
        /// Wraps the live list rather than a copy, so a view taken earlier shows the genies handed
        /// in by a later save.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<UpdatedGenie> SavedGenies
        {
            get
            {
                return _savedGenies.AsReadOnly();
            }
        }
        /// <summary>
        /// Wraps the live log: the view grows as AutoNumber calls add changes and empties when
        /// SaveConfiguration clears it.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<UpdatedGenie> UpdatedGenies
        {
            get
            {
                return _updatedGenies.AsReadOnly();
            }
        }
        /// <summary>
        /// Recounted on every read from each genie's current IsValid, so it follows the last
        /// Validate run rather than a stored total.
        /// </summary>
        public int NumberOfErrors
        {
            get
            {
                return GetGenies()
                            .Where(x => x.IsValid == GenieState.Error)
                            .Count();
            }
        }

        /// <summary>
        /// Same count as NumberOfErrors for the Warning state; since IsValid holds one state, a
        /// genie counts in at most one of the two.
        /// </summary>
        public int NumberOfWarnings
        {
            get
            {
                return GetGenies()
                            .Where(x => x.IsValid == GenieState.Warning)
                            .Count();
            }
        }

        /// <summary>
        /// True when fewer than half of the numbered items carry positive numbers, or when sources
        /// or meters exist and none of them has an Active string. Transformers and busbars take no
        /// part in either test.
        /// </summary>
        public bool RecommendRedesign
        {
            get
            {
                // redesign
                //   50% of the Sources are not associated with a Busbar.

                int totalSources = ATSs.Count + Breakers.Count + Meters.Count + Sources.Count;
                // An ATS counts as tied only when both of its breaker numbers are positive; every
                // other kind needs its single number to be positive.
                int tied = ATSs.Where(x => x.BreakerNum1 > 0 && x.BreakerNum2 > 0).Count() +
                           Breakers.Where(x => x.BreakerNum > 0).Count() +
                           Meters.Where(x => x.MeterNum > 0).Count() +
                           Sources.Where(x => x.SourceNum > 0).Count();

                // Integer percentage, rounded down. With 3 items and 1 tied it gives 100/3 = 33,
                // which is under 50, so the result is true; with 2 tied it gives 66 and the check
                // falls through. An empty project skips the division.
                if (totalSources > 0 && ((tied*100)/totalSources) < 50)
                {
                    return true;
                }

                // redesign
                //   rotating config file has LineActive for all Sources/Meters
                if (Sources.Count + Meters.Count > 0)
                {
                    // Reached only when at least one source or meter exists; the result is true
                    // when every one of them has a null or empty Active.
                    if (!Sources.Any(x => !string.IsNullOrEmpty(x.Active)) &&
                        !Meters.Any(x => !string.IsNullOrEmpty(x.Active)))
                    {
                        return true;
                    }
                }
                // An empty project also ends here, since both tests need at least one item.
                return false;
            }
        }

        /// <summary>
        /// Builds a genie of the type GenieCreator derives from identifier, stamps it with the AN
        /// number, page and element name, and appends it to the matching list. It returns null and
        /// adds nothing when the creator returns null or the type has no case below.
        /// </summary>
        public ABasicProperties AddGenie(string identifier, short ANNumber, string page, string sElement)
        {
            ABasicProperties result = null;
            var genieType = GenieCreator.GetGenieType(identifier);
            switch (genieType)
            {
                case GenieType.ATS:
                    {
                        var newItem = GenieCreator.CreateATSInstance(identifier);
                        if (newItem != null)
                        {
                            newItem.AN_Number = ANNumber;
                            newItem.PageName = page;
                            newItem.GenieName = sElement;

                            ATSs.Add(newItem);
                            result = newItem;
                        }
                    }
                    break;

                case GenieType.Breaker:
                    {
                        var newItem = GenieCreator.CreateBreakerInstance(identifier);
                        if (newItem != null)
                        {
                            newItem.AN_Number = ANNumber;
                            newItem.PageName = page;
                            newItem.GenieName = sElement;

                            Breakers.Add(newItem);
                            result = newItem;
                        }
                    }
                    break;

                case GenieType.Busbar:
                    {
                        var newItem = GenieCreator.CreateBusbarInstance(identifier);
                        if (newItem != null)
                        {
                            newItem.AN_Number = ANNumber;
                            newItem.PageName = page;
                            newItem.GenieName = sElement;

                            Busbars.Add(newItem);
                            result = newItem;
                        }
                    }
                    break;

                case GenieType.Meter:
                    {
                        var newItem = GenieCreator.CreateMeterInstance(identifier);
                        if (newItem != null)
                        {
                            newItem.AN_Number = ANNumber;
                            newItem.PageName = page;
                            newItem.GenieName = sElement;

                            Meters.Add(newItem);
                            result = newItem;
                        }
                    }
                    break;

                case GenieType.Source:
                    {
                        var newItem = GenieCreator.CreateSourceInstance(identifier);
                        if (newItem != null)
                        {
                            newItem.AN_Number = ANNumber;
                            newItem.PageName = page;
                            newItem.GenieName = sElement;

                            Sources.Add(newItem);
                            result = newItem;
                        }
                    }
                    break;
                // Xformer items go to Transformers; any other type value leaves the switch with
                // result still null.
                case GenieType.Xformer:
                    {
                        var newItem = GenieCreator.CreateTransformerInstance(identifier);
                        if (newItem != null)
                        {
                            newItem.AN_Number = ANNumber;
                            newItem.PageName = page;
                            newItem.GenieName = sElement;

                            Transformers.Add(newItem);
                            result = newItem;
                        }
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Runs all four numbering passes in a fixed order and returns their combined changes.
        /// Sources and meters look up busbar Active strings by the busbar numbers as they stand,
        /// before busbars are renumbered last. Each pass also appends its own changes to
        /// _updatedGenies, so the returned list matches what this call added to that log.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<UpdatedGenie> AutoNumberAll(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            updates.AddRange(AutoNumberBreakers(resetNumbering));
            updates.AddRange(AutoNumberSourceIDs(resetNumbering));
            updates.AddRange(AutoNumberMeters(resetNumbering));
            updates.AddRange(AutoNumberBusbars(resetNumbering));

            return updates.AsReadOnly();
        }

        /// <summary>
        /// Numbers breakers, then the two breaker numbers of each ATS, from one counter starting at
        /// 0. With resetNumbering, breakers get 1..n in page-then-number order and ATSs take the
        /// numbers after that. Without it, only numbers of 0 or below are replaced and repeated
        /// numbers are moved to free ones.
        /// </summary>
        public IEnumerable<UpdatedGenie> AutoNumberBreakers(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            // Reset on every call, even without resetNumbering; in that mode SetNextBreaker skips
            // numbers already in use, so counting from 0 still yields only free numbers.
            _NextBreaker = 0;

            updates.AddRange(FixBreakerInvalidIDs(resetNumbering));
            updates.AddRange(FixBreakerDuplicateIDs());
            updates.AddRange(FixATSInvalidIDs(resetNumbering));
            updates.AddRange(FixATSDuplicateIDs());

            _updatedGenies.AddRange(updates);
            return updates.AsReadOnly();
        }

        /// <summary>
        /// Does nothing unless resetNumbering is true. Then it shifts every link to a busbar,
        /// renumbers busbars page by page, moves the matching links to the new numbers, and finally
        /// numbers or restores any links that are left.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<UpdatedGenie> AutoNumberBusbars(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            // Without reset the method returns an empty list and leaves the log unchanged.
            if (resetNumbering)
            {
                _NextBusbar = 0;
                // The snapshot must start empty, because each restore step only acts when exactly
                // one record matches a genie's page and AN number.
                _originalBusbarValues.Clear();

                // Shifting comes first so that a link already moved to a new number cannot be
                // matched again. Without it, links moved from 1 to 2 would be caught again when
                // busbar 2 on the same page is renumbered.
                CreateOffsetsForBusbars();

                updates.AddRange(AutoNumberBusbars());

                // Runs after busbar renumbering, so leftover links take numbers above every
                // busbar's and cannot clash with them.
                updates.AddRange(FinalizeBusbarOffsets());
            }

            _updatedGenies.AddRange(updates);

            return updates.AsReadOnly();
        }
        /// <summary>
        /// Always runs, whatever resetNumbering is: transformer source links are shifted, sources
        /// and those links are renumbered, and links that nothing moved are put back from the
        /// snapshot.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<UpdatedGenie> AutoNumberSourceIDs(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            _NextSource = 0;
            // Without this Clear a second run would hold two snapshot records per transformer, and
            // the restore step, which needs exactly one, would skip them.
            _originalSourceValues.Clear();

            CreateOffsetsForSourceIDs();

            updates.AddRange(AutoNumberSourcesAndTransformers(resetNumbering));

            // FinalizeSourceIDOffsets returns an empty list, so its restorations add nothing to
            // the log.
            updates.AddRange(FinalizeSourceIDOffsets(resetNumbering));

            _updatedGenies.AddRange(updates);
            return updates.AsReadOnly();
        }

        /// <summary>
        /// Meters follow the breaker pattern: numbers of 0 or below (or all numbers on reset) are
        /// replaced first, then empty Active strings are filled from busbars, then repeated numbers
        /// are moved.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<UpdatedGenie> AutoNumberMeters(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            // Reset on every call; without reset SetNextMeter skips numbers in use, so starting
            // from 0 still yields only free numbers.
            _NextMeter = 0;

            updates.AddRange(FixMeterInvalidIDs(resetNumbering));
            updates.AddRange(FixMeterLineActive(resetNumbering));
            updates.AddRange(FixMeterDuplicateIDs());

            _updatedGenies.AddRange(updates);
            return updates.AsReadOnly();
        }

        /// <summary>
        /// queries must be a List of predicates over genies. Anything else, null included, means no
        /// filter, and every genie is returned. A genie must pass every filter to stay in the
        /// result.
        /// </summary>
        public IEnumerable<ABasicProperties> GetGeniesBy(object queries)
        {
            List<Func<ABasicProperties, bool>> filters = queries as List<Func<ABasicProperties, bool>>;

            // Copied to an array, so the result is a snapshot and the lazy concatenation is read
            // once.
            ABasicProperties[] result = GetGenies().ToArray();

            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    // Each filter narrows the previous result, so the order of the filters does
                    // not change the outcome.
                    result = result.Where(filter).ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns sources with a positive number, followed by transformers with at least one
        /// positive source link, as a new array on each call.
        /// </summary>
        public IEnumerable<ABasicProperties> GetGeniesByAvailableSources()
        {
            return Sources.Where(x => x.SourceNum > 0)
                        .Concat<ABasicProperties>(Transformers.Where(x => x.SourceNum1 > 0 || x.SourceNum2 > 0))
                        .ToArray();
        }

        /// <summary>
        /// Rolls the matching genies up into one state. No match counts as Error, any Error
        /// outweighs any Warning, and only an all-Good set gives Good. For example, matches in
        /// states Good, Warning and Good give Warning.
        /// </summary>
        public GenieState GetGenieStateBy(object queries)
        {
            var allGenies = GetGeniesBy(queries);
            if (allGenies.Count() == 0)
                return GenieState.Error;

            if (allGenies.Any(x => x.IsValid == GenieState.Error))
                return GenieState.Error;

            if (allGenies.Any(x => x.IsValid == GenieState.Warning))
                return GenieState.Warning;

            return GenieState.Good;
        }

        /// <summary>
        /// Builds a two-level tree under a Summary root: one node per distinct page name, each with
        /// one child per genie type found on that page. Each child carries its type filter followed
        /// by the page filter, so applying all of a child's queries selects only that type on that
        /// page.
        /// </summary>
        public ProjectHierarchy GetHierarchyByPage()
        {
            var projectHierarchy = new ProjectHierarchy() { Name = "Summary", Translate = true };

            var allGenies = GetGenies();
            // Page nodes appear in the order in which pages first occur in GetGenies.
            foreach (var pageName in allGenies.Select(x => x.PageName).Distinct())
            {
                var pageHierarchy = CreatePageHierarchy(pageName, null);
                // Relies on CreatePageHierarchy adding the page filter first; with a null parent
                // it is the only query.
                var pageFilter = pageHierarchy.Queries.First();

                var typesOnPage = allGenies.Where(pageFilter)
                                            .Select(x => x.TypeOfGenie)
                                            .Distinct();

                foreach (var genieType in typesOnPage)
                {
                    // The page filter is passed in as the parent, so the type node matches only
                    // genies on this page.
                    var typeHierarchy = CreateTypeHierarchy(genieType, pageFilter);

                    pageHierarchy.Children.Add(typeHierarchy);
                }

                projectHierarchy.Children.Add(pageHierarchy);
            }

            return projectHierarchy;
        }

        /// <summary>
        /// Mirror of GetHierarchyByPage: one node per genie type, each with a child for every page
        /// that holds that type. Each child carries its page filter followed by the type filter.
        /// </summary>
        public ProjectHierarchy GetHierarchyByType()
        {
            var projectHierarchy = new ProjectHierarchy() { Name = "Summary", Translate = true };

            var allGenies = GetGenies();
            foreach (var genieType in allGenies.Select(x => x.TypeOfGenie).Distinct())
            {
                var typeHierarchy = CreateTypeHierarchy(genieType, null);
                var typeFilter = typeHierarchy.Queries.First();

                var pagesWithType = allGenies.Where(typeFilter)
                                            .Select(x => x.PageName)
                                            .Distinct();

                foreach (var pageName in pagesWithType)
                {
                    var pageHierarchy = CreatePageHierarchy(pageName, typeFilter);

                    typeHierarchy.Children.Add(pageHierarchy);
                }
                projectHierarchy.Children.Add(typeHierarchy);
            }

            return projectHierarchy;
        }

        /// <summary>
        /// Both logs are emptied before writing, so UpdatedGenies starts afresh even when Save
        /// fails, and a null genies list leaves SavedGenies empty. Each genie adds its own one-line
        /// objects in GetGenies order, the palette follows, and the method returns the result of
        /// OneLineCSV.Save.
        /// </summary>
        public bool SaveConfiguration(List<UpdatedGenie> genies, string path, ColorPaletteMap palette)
        {
            _savedGenies.Clear();
            _updatedGenies.Clear();

            if (genies != null)
            {
                _savedGenies.AddRange(genies);
            }

            OneLineCSV sendToOneLine = new OneLineCSV(path);
            var allGenies = GetGenies();
            foreach (var genie in allGenies)
            {
                sendToOneLine.AddOneLineItems(genie.CreateOneLineObjects());
            }

            // The palette is added after all genie rows.
            sendToOneLine.AddColorMap(palette);

            return sendToOneLine.Save();
        }

        /// <summary>
        /// Runs every genie's own Validate first, because the busbar set below keeps only busbars
        /// that are Good after that step. It then builds sets of the bus numbers used by each kind
        /// of link and checks each kind against them. Only positive link values enter the link
        /// sets, while the busbar set takes the number of every Good busbar, whatever its value.
        /// </summary>
        public void Validate()
        {
            ValidateIndividualGenies();

            // A busbar with an error or warning is left out, so it satisfies no link.
            var availableBusbars = Busbars.Where(x => x.IsValid == GenieState.Good)
                                            .Select(x => x.BusbarNum)
                                            .ToHashSet();

            var sourcesBusbars = Sources.Where(x => x.BusbarNum > 0)
                                        .Select(x => x.BusbarNum)
                                        .ToHashSet();

            var transformerSourceBusbars = Transformers.Where(x => x.SourceBus > 0)
                                        .Select(x => x.SourceBus)
                                        .ToHashSet();

            var transformerDestinationBusbars = Transformers.Where(x => x.DestinationBus > 0)
                                        .Select(x => x.DestinationBus)
                                        .ToHashSet();

            // ATS source buses count as breaker sources, and the ATS destination counts as a
            // breaker destination, so breakers and ATSs are checked against one pool.
            var breakerSourceBusbars = Breakers.Where(x => x.SourceBus > 0)
                                                    .Select(x => x.SourceBus)
                                                    .Concat(ATSs.Where(x=>x.SourceBus1 > 0).Select(x=>x.SourceBus1))
                                                    .Concat(ATSs.Where(x => x.SourceBus2 > 0).Select(x => x.SourceBus2))
                                                    .ToHashSet();

            var breakerDestinationBusbars = Breakers.Where(x => x.DestinationBus > 0)
                                                    .Select(x => x.DestinationBus)
                                                    .Concat(ATSs.Where(x => x.DestinationBus > 0).Select(x => x.DestinationBus))
                                                    .ToHashSet();

            // Meters take part only as a set of monitored buses.
            var meterBusbars = Meters.Where(x => x.MonitoredBus > 0).Select(x => x.MonitoredBus).ToHashSet();

            // Each check leaves out the set built from the very link it is testing, because that
            // set would always contain the item's own value; ValidateSources, for one, is not
            // given the source bus set.
            ValidateSources(availableBusbars, transformerSourceBusbars, transformerDestinationBusbars, breakerSourceBusbars, breakerDestinationBusbars, meterBusbars);
            ValidateMeters(availableBusbars, sourcesBusbars, transformerSourceBusbars, transformerDestinationBusbars, breakerSourceBusbars, breakerDestinationBusbars);
            ValidateBreakers(availableBusbars, sourcesBusbars, transformerSourceBusbars, transformerDestinationBusbars, breakerSourceBusbars, breakerDestinationBusbars, meterBusbars);
            ValidateATSs(availableBusbars, sourcesBusbars, transformerSourceBusbars, transformerDestinationBusbars, breakerSourceBusbars, breakerDestinationBusbars, meterBusbars);
            ValidateTransformers(availableBusbars, sourcesBusbars, transformerSourceBusbars, transformerDestinationBusbars, breakerSourceBusbars, breakerDestinationBusbars, meterBusbars);
        }

        /// <summary>
        /// Renumbers busbars grouped by page and old number, in page-then-number order; busbars
        /// numbered below 0 are left alone. When a group's Active strings longer than two
        /// characters all agree, one number is used per trimmed Active value across all pages, so
        /// pages naming the same Active share a busbar number. Every other group takes the next
        /// number. Each renumbered group also pulls the shifted links on its page to its new
        /// number.
        /// </summary>
        private List<UpdatedGenie> AutoNumberBusbars()
        {
            var updates = new List<UpdatedGenie>();

            Dictionary<string, int> numberPerActiveString = new Dictionary<string, int>();
            var busbarsToNumber = Busbars
                                    .Where(x => x.BusbarNum >= 0)
                                    .GroupBy(x => new { PageName = x.PageName, BusbarNum = x.BusbarNum })
                                    .OrderBy(x => x.Key.PageName)
                                    .ThenBy(x => x.Key.BusbarNum)
                                    .ToArray();

            foreach (var busGroup in busbarsToNumber)
            {
                int currentBusNum = busGroup.Key.BusbarNum;
                // Distinct compares the untrimmed strings, so values that differ only in
                // surrounding spaces count as two and the group gets a number of its own.
                var possibleActives = busGroup.Where(x => x.Active.Length > 2).Select(x => x.Active);
                var distinctActives = possibleActives.Distinct();

                int useBusbarNum = -1;

                // Example: page A busbar 4 with Active X1 gets 1 and stores X1 → 1. Page B busbar
                // 9 with Active X1 then finds X1 and also gets 1, and page B busbar 12 with no
                // Active gets 2.
                if (distinctActives.Count() == 1)
                {
                    string key = distinctActives.First().Trim();
                    if (!numberPerActiveString.TryGetValue(key, out useBusbarNum))
                    {
                        SetNextBusbar();
                        useBusbarNum = _NextBusbar;
                        numberPerActiveString.Add(key, useBusbarNum);
                    }
                }
                else
                {
                    SetNextBusbar();
                    useBusbarNum = _NextBusbar;
                }

                // The links follow a changed number and are recorded. When the number stays the
                // same, its links are put back quietly without being recorded.
                if (currentBusNum != useBusbarNum)
                {
                    foreach (var item in busGroup)
                    {
                        updates.Add(new UpdatedGenie()
                        {
                            TypeOfGenie = GenieType.Busbar,
                            ANNum = item.AN_Number,
                            PageName = item.PageName,
                            PropertyName = item.BusbarNumberKey,
                            OriginalValue = item.BusbarNumString,
                            NewValue = useBusbarNum.ToString(),
                        });
                        item.SetProperty(item.BusbarNumberKey, useBusbarNum.ToString());
                    }
                    // currentBusNum plus the offset is where CreateOffsetsForBusbars left the
                    // links to this busbar; only links on the same page are moved.
                    updates.AddRange(CorrectBusbarOffsets(currentBusNum + BUSBAR_OFFSET, useBusbarNum, busGroup.Key.PageName));
                }
                else
                {
                    CorrectBusbarOffsets(currentBusNum + BUSBAR_OFFSET, useBusbarNum, busGroup.Key.PageName);
                }
            }

            return updates;
        }

        private List<UpdatedGenie> AutoNumberSourcesAndTransformers(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            updates.AddRange(FixSourceInvalidIDs(resetNumbering));
            updates.AddRange(FixSourceLineActive(resetNumbering));
            updates.AddRange(FixSourceDuplicateIDs());
            updates.AddRange(FixTransformerInvalidIDs(resetNumbering));

            return updates;
        }

        /// <summary>
        /// Moves every shifted link of any genie kind on pageName from oldBusbarNum to newBusbarNum
        /// and records each move. oldBusbarNum is an already-shifted value, so links holding new
        /// numbers are never matched.
        /// </summary>
        private List<UpdatedGenie> CorrectBusbarOffsets(int oldBusbarNum, int newBusbarNum, string pageName)
        {
            var updates = new List<UpdatedGenie>();

            updates.AddRange(CorrectBusbarOffsetsForSources(oldBusbarNum, newBusbarNum, pageName));
            updates.AddRange(CorrectBusbarOffsetsForBreakers(oldBusbarNum, newBusbarNum, pageName));
            updates.AddRange(CorrectBusbarOffsetsForATSs(oldBusbarNum, newBusbarNum, pageName));
            updates.AddRange(CorrectBusbarOffsetsForMeters(oldBusbarNum, newBusbarNum, pageName));
            updates.AddRange(CorrectBusbarOffsetsForTransformers(oldBusbarNum, newBusbarNum, pageName));

            return updates;
        }

        /// <summary>
        /// The destination and both source links are checked separately, so an ATS with two
        /// matching links yields one entry per link.
        /// </summary>
        private List<UpdatedGenie> CorrectBusbarOffsetsForATSs(int oldBusbarNum, int newBusbarNum, string pageName)
        {
            var updates = new List<UpdatedGenie>();

            var matchingRecs = ATSs.Where(x => x.DestinationBus == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.ATS,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.DestinationBusbarNumberKey,
                    OriginalValue = item.DestinationBusString,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.DestinationBusbarNumberKey, newBusbarNum.ToString());
            }

            matchingRecs = ATSs.Where(x => x.SourceBus1 == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.ATS,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.SourceBusbarNumber1Key,
                    OriginalValue = item.SourceBus1String,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.SourceBusbarNumber1Key, newBusbarNum.ToString());
            }

            matchingRecs = ATSs.Where(x => x.SourceBus2 == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.ATS,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.SourceBusbarNumber2Key,
                    OriginalValue = item.SourceBus2String,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.SourceBusbarNumber2Key, newBusbarNum.ToString());
            }

            return updates;
        }

        private List<UpdatedGenie> CorrectBusbarOffsetsForBreakers(int oldBusbarNum, int newBusbarNum, string pageName)
        {
            var updates = new List<UpdatedGenie>();

            var matchingRecs = Breakers.Where(x => x.DestinationBus == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.Breaker,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.DestinationBusbarNumberKey,
                    OriginalValue = item.DestinationBusString,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.DestinationBusbarNumberKey, newBusbarNum.ToString());
            }

            matchingRecs = Breakers.Where(x => x.SourceBus == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.Breaker,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.SourceBusbarNumberKey,
                    OriginalValue = item.SourceBusString,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.SourceBusbarNumberKey, newBusbarNum.ToString());
            }

            return updates;
        }

        /// <summary>
        /// A meter's monitored bus is written through SourceBusbarNumberKey, while its logged
        /// original value comes from MonitoredBusString.
        /// </summary>
        private List<UpdatedGenie> CorrectBusbarOffsetsForMeters(int oldBusbarNum, int newBusbarNum, string pageName)
        {
            var updates = new List<UpdatedGenie>();

            var matchingRecs = Meters.Where(x => x.MonitoredBus == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.Meter,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.SourceBusbarNumberKey,
                    OriginalValue = item.MonitoredBusString,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.SourceBusbarNumberKey, newBusbarNum.ToString());
            }

            return updates;
        }

        private List<UpdatedGenie> CorrectBusbarOffsetsForSources(int oldBusbarNum, int newBusbarNum, string pageName)
        {
            var updates = new List<UpdatedGenie>();

            var matchingRecs = Sources.Where(x => x.BusbarNum == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.Source,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.BusbarNumberKey,
                    OriginalValue = item.BusbarNumString,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.BusbarNumberKey, newBusbarNum.ToString());
            }

            return updates;
        }

        private List<UpdatedGenie> CorrectBusbarOffsetsForTransformers(int oldBusbarNum, int newBusbarNum, string pageName)
        {
            var updates = new List<UpdatedGenie>();

            var matchingRecs = Transformers.Where(x => x.DestinationBus == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.Xformer,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.DestinationBusbarNumberKey,
                    OriginalValue = item.DestinationBusString,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.DestinationBusbarNumberKey, newBusbarNum.ToString());
            }

            matchingRecs = Transformers.Where(x => x.SourceBus == oldBusbarNum && x.PageName.Equals(pageName));
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.Xformer,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.SourceBusbarNumberKey,
                    OriginalValue = item.SourceBusString,
                    NewValue = newBusbarNum.ToString(),
                });
                item.SetProperty(item.SourceBusbarNumberKey, newBusbarNum.ToString());
            }

            return updates;
        }

        /// <summary>
        /// Unlike the busbar moves, this ignores the page: every transformer on any page whose
        /// source link equals oldSourceNum is changed, and both links are checked.
        /// </summary>
        private List<UpdatedGenie> CorrectSourceIDForTransformers(int oldSourceNum, int newSourceNum)
        {
            var updates = new List<UpdatedGenie>();

            var matchingRecs = Transformers.Where(x => x.SourceNum1 == oldSourceNum);
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.Xformer,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.SourceNumber1Key,
                    OriginalValue = item.SourceNum1String,
                    NewValue = newSourceNum.ToString(),
                });
                item.SetProperty(item.SourceNumber1Key, newSourceNum.ToString());
            }

            matchingRecs = Transformers.Where(x => x.SourceNum2 == oldSourceNum);
            foreach (var item in matchingRecs)
            {
                updates.Add(new UpdatedGenie()
                {
                    TypeOfGenie = GenieType.Xformer,
                    ANNum = item.AN_Number,
                    PageName = item.PageName,
                    PropertyName = item.SourceNumber2Key,
                    OriginalValue = item.SourceNum2String,
                    NewValue = newSourceNum.ToString(),
                });
                item.SetProperty(item.SourceNumber2Key, newSourceNum.ToString());
            }

            return updates;
        }

        /// <summary>
        /// Records each item's links, then adds BUSBAR_OFFSET to every link, zero and negative ones
        /// included. Busbars themselves are not shifted, because they are renumbered directly. A
        /// breaker with source 3 and destination 0 stores 3 and 0 and becomes 1000004 and 1000001.
        /// </summary>
        private void CreateOffsetsForBusbars()
        {
            foreach (var item in Sources)
            {
                _originalBusbarValues.Add(new OriginalValues()
                {
                    PageName = item.PageName,
                    ANNum = item.AN_Number,
                    Value1 = item.BusbarNum
                });
                item.BusbarNum = item.BusbarNum + BUSBAR_OFFSET;
            }

            foreach (var item in Breakers)
            {
                _originalBusbarValues.Add(new OriginalValues()
                {
                    PageName = item.PageName,
                    ANNum = item.AN_Number,
                    Value1 = item.SourceBus,
                    Value2 = item.DestinationBus
                });
                item.DestinationBus = item.DestinationBus + BUSBAR_OFFSET;
                item.SourceBus = item.SourceBus + BUSBAR_OFFSET;
            }

            foreach (var item in ATSs)
            {
                _originalBusbarValues.Add(new OriginalValues()
                {
                    PageName = item.PageName,
                    ANNum = item.AN_Number,
                    Value1 = item.SourceBus1,
                    Value2 = item.SourceBus2,
                    Value3 = item.DestinationBus
                });
                item.DestinationBus = item.DestinationBus + BUSBAR_OFFSET;
                item.SourceBus1 = item.SourceBus1 + BUSBAR_OFFSET;
                item.SourceBus2 = item.SourceBus2 + BUSBAR_OFFSET;
            }

            foreach (var item in Meters)
            {
                _originalBusbarValues.Add(new OriginalValues()
                {
                    PageName = item.PageName,
                    ANNum = item.AN_Number,
                    Value1 = item.MonitoredBus
                });
                item.MonitoredBus = item.MonitoredBus + BUSBAR_OFFSET;
            }

            foreach (var item in Transformers)
            {
                _originalBusbarValues.Add(new OriginalValues()
                {
                    PageName = item.PageName,
                    ANNum = item.AN_Number,
                    Value1 = item.SourceBus,
                    Value2 = item.DestinationBus
                });
                item.DestinationBus = item.DestinationBus + BUSBAR_OFFSET;
                item.SourceBus = item.SourceBus + BUSBAR_OFFSET;
            }
        }


        /// <summary>
        /// Only transformers hold source links, so only they are shifted; sources keep their own
        /// numbers while they are renumbered.
        /// </summary>
        private void CreateOffsetsForSourceIDs()
        {
            foreach (var item in Transformers)
            {
                _originalSourceValues.Add(new OriginalValues()
                {
                    PageName = item.PageName,
                    ANNum = item.AN_Number,
                    Value1 = item.SourceNum1,
                    Value2 = item.SourceNum2
                });
                item.SourceNum1 = item.SourceNum1 + SOURCE_OFFSET;
                item.SourceNum2 = item.SourceNum2 + SOURCE_OFFSET;
            }
        }

        /// <summary>
        /// The page filter is always the first query, with the parent's filter after it;
        /// GetHierarchyByPage reads it back with First. Page names are not marked for translation.
        /// </summary>
        private static ProjectHierarchy CreatePageHierarchy(string pageName, Func<ABasicProperties, bool> parentQuery)
        {
            var result = new ProjectHierarchy() { Name = pageName, Translate = false };
            result.Queries.Add(GetFilterByPage(pageName));
            if (parentQuery != null)
            {
                result.Queries.Add(parentQuery);
            }
            return result;
        }

        /// <summary>
        /// Maps each type to its plural display name, marked for translation; a type not listed
        /// gets an empty name. The type filter comes first so GetHierarchyByType can read it back
        /// with First.
        /// </summary>
        private static ProjectHierarchy CreateTypeHierarchy(GenieType genieType, Func<ABasicProperties, bool> parentQuery)
        {
            string typeName = string.Empty;
            switch (genieType)
            {
                case GenieType.ATS:
                    typeName = "ATSs";
                    break;

                case GenieType.Breaker:
                    typeName = "Breakers";
                    break;

                case GenieType.Busbar:
                    typeName = "Busbars";
                    break;

                case GenieType.Meter:
                    typeName = "Meters";
                    break;

                case GenieType.Source:
                    typeName = "Sources";
                    break;

                case GenieType.Xformer:
                    typeName = "Transformers";
                    break;
            }

            var result = new ProjectHierarchy() { Name = typeName, Translate = true };
            result.Queries.Add(GetFilterByType(genieType));

            if (parentQuery != null)
            {
                result.Queries.Add(parentQuery);
            }

            return result;
        }

        /// <summary>
        /// Runs after the busbars are renumbered and their links moved, so every link still at or
        /// above the offset holds a bus number that no busbar on its page had. Each such page and
        /// value gets a fresh number, and the per-kind passes then restore links that still equal
        /// their snapshot plus the offset. Sources go first, so their leftover links take the
        /// lowest of the fresh numbers.
        /// </summary>
        private List<UpdatedGenie> FinalizeBusbarOffsets()
        {
            var updates = new List<UpdatedGenie>();

            updates.AddRange(FinalizeBusbarOffsetsForSources());
            updates.AddRange(FinalizeBusbarOffsetsForMeters());
            updates.AddRange(FinalizeBusbarOffsetsForBreakers());
            updates.AddRange(FinalizeBusbarOffsetsForATSs());
            updates.AddRange(FinalizeBusbarOffsetsForTransformers());

            return updates;
        }

        /// <summary>
        /// Numbers the leftover ATS links in source 1, source 2, destination order. Each distinct
        /// page and value pair takes one number, and CorrectBusbarOffsets moves every genie on that
        /// page holding the value, so later passes find fewer leftovers.
        /// </summary>
        private List<UpdatedGenie> FinalizeBusbarOffsetsForATSs()
        {
            var updates = new List<UpdatedGenie>();
            var orderedInvalidRecs = ATSs.Where(x => x.SourceBus1 >= BUSBAR_OFFSET)
                                        .Select(x => new { Page = x.PageName, Bus = x.SourceBus1 })
                                        .Distinct()
                                        .OrderBy(x => x.Page)
                                        .ThenBy(x => x.Bus)
                                        .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            orderedInvalidRecs = ATSs.Where(x => x.SourceBus2 >= BUSBAR_OFFSET)
                                        .Select(x => new { Page = x.PageName, Bus = x.SourceBus2 })
                                        .Distinct()
                                        .OrderBy(x => x.Page)
                                        .ThenBy(x => x.Bus)
                                        .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            orderedInvalidRecs = ATSs.Where(x => x.DestinationBus >= BUSBAR_OFFSET)
                                        .Select(x => new { Page = x.PageName, Bus = x.DestinationBus })
                                        .Distinct()
                                        .OrderBy(x => x.Page)
                                        .ThenBy(x => x.Bus)
                                        .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            // By now every link at or above the offset has been renumbered, so what is restored
            // here are links whose original was below 0. A link of -1 was shifted to 1000000,
            // skipped above, and goes back to -1 here. Items whose page and AN number match no
            // snapshot record, or more than one, are left as they are.
            foreach (var item in ATSs)
            {
                IEnumerable<OriginalValues> matches = _originalBusbarValues.Where(x => x.PageName.Equals(item.PageName) && x.ANNum == item.AN_Number);
                if (matches.Count() == 1)
                {
                    OriginalValues original = matches.First();
                    if (item.SourceBus1 == original.Value1 + BUSBAR_OFFSET)
                    {
                        item.SourceBus1 = original.Value1;
                    }
                    if (item.SourceBus2 == original.Value2 + BUSBAR_OFFSET)
                    {
                        item.SourceBus2 = original.Value2;
                    }
                    if (item.DestinationBus == original.Value3 + BUSBAR_OFFSET)
                    {
                        item.DestinationBus = original.Value3;
                    }
                }
            }
            return updates;
        }

        /// <summary>
        /// Same two phases for a breaker's source link and then its destination link; a value
        /// shared with another kind on the page is already gone by the time that kind's pass runs.
        /// </summary>
        private List<UpdatedGenie> FinalizeBusbarOffsetsForBreakers()
        {
            var updates = new List<UpdatedGenie>();

            var orderedInvalidRecs = Breakers.Where(x => x.SourceBus >= BUSBAR_OFFSET)
                                        .Select(x => new { Page = x.PageName, Bus = x.SourceBus })
                                        .Distinct()
                                        .OrderBy(x => x.Page)
                                        .ThenBy(x => x.Bus)
                                        .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            orderedInvalidRecs = Breakers.Where(x => x.DestinationBus >= BUSBAR_OFFSET)
                                        .Select(x => new { Page = x.PageName, Bus = x.DestinationBus })
                                        .Distinct()
                                        .OrderBy(x => x.Page)
                                        .ThenBy(x => x.Bus)
                                        .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            foreach (var item in Breakers)
            {
                IEnumerable<OriginalValues> matches = _originalBusbarValues.Where(x => x.PageName.Equals(item.PageName) && x.ANNum == item.AN_Number);
                if (matches.Count() == 1)
                {
                    OriginalValues original = matches.First();
                    if (item.SourceBus == original.Value1 + BUSBAR_OFFSET)
                    {
                        item.SourceBus = original.Value1;
                    }
                    if (item.DestinationBus == original.Value2 + BUSBAR_OFFSET)
                    {
                        item.DestinationBus = original.Value2;
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// Same two phases for the monitored bus; meters run second, right after sources.
        /// </summary>
        private List<UpdatedGenie> FinalizeBusbarOffsetsForMeters()
        {
            var updates = new List<UpdatedGenie>();

            var orderedInvalidRecs = Meters.Where(x => x.MonitoredBus >= BUSBAR_OFFSET)
                            .Select(x => new { Page = x.PageName, Bus = x.MonitoredBus })
                            .Distinct()
                            .OrderBy(x => x.Page)
                            .ThenBy(x => x.Bus)
                            .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            foreach (var item in Meters)
            {
                IEnumerable<OriginalValues> matches = _originalBusbarValues.Where(x => x.PageName.Equals(item.PageName) && x.ANNum == item.AN_Number);
                if (matches.Count() == 1)
                {
                    OriginalValues original = matches.First();
                    if (item.MonitoredBus == original.Value1 + BUSBAR_OFFSET)
                    {
                        item.MonitoredBus = original.Value1;
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// First of the finalize passes, so leftover source links take the lowest numbers after the
        /// busbars.
        /// </summary>
        private List<UpdatedGenie> FinalizeBusbarOffsetsForSources()
        {
            var updates = new List<UpdatedGenie>();

            var orderedInvalidRecs = Sources.Where(x => x.BusbarNum >= BUSBAR_OFFSET)
                                            .Select(x => new { Page = x.PageName, Bus = x.BusbarNum })
                                            .Distinct()
                                            .OrderBy(x => x.Page)
                                            .ThenBy(x => x.Bus)
                                            .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            foreach (var item in Sources)
            {
                IEnumerable<OriginalValues> matches = _originalBusbarValues.Where(x => x.PageName.Equals(item.PageName) && x.ANNum == item.AN_Number);
                if (matches.Count() == 1)
                {
                    OriginalValues original = matches.First();
                    if (item.BusbarNum == original.Value1 + BUSBAR_OFFSET)
                    {
                        item.BusbarNum = original.Value1;
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// Last of the finalize passes; most shared leftover values have already been moved by the
        /// earlier kinds.
        /// </summary>
        private List<UpdatedGenie> FinalizeBusbarOffsetsForTransformers()
        {
            var updates = new List<UpdatedGenie>();

            var orderedInvalidRecs = Transformers.Where(x => x.SourceBus >= BUSBAR_OFFSET)
                                                .Select(x => new { Page = x.PageName, Bus = x.SourceBus })
                                                .Distinct()
                                                .OrderBy(x => x.Page)
                                                .ThenBy(x => x.Bus)
                                                .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            orderedInvalidRecs = Transformers.Where(x => x.DestinationBus >= BUSBAR_OFFSET)
                                            .Select(x => new { Page = x.PageName, Bus = x.DestinationBus })
                                            .Distinct()
                                            .OrderBy(x => x.Page)
                                            .ThenBy(x => x.Bus)
                                            .ToArray();

            foreach (var item in orderedInvalidRecs)
            {
                SetNextBusbar();
                updates.AddRange(CorrectBusbarOffsets(item.Bus, _NextBusbar, item.Page));
            }

            foreach (var item in Transformers)
            {
                IEnumerable<OriginalValues> matches = _originalBusbarValues.Where(x => x.PageName.Equals(item.PageName) && x.ANNum == item.AN_Number);
                if (matches.Count() == 1)
                {
                    OriginalValues original = matches.First();
                    if (item.SourceBus == original.Value1 + BUSBAR_OFFSET)
                    {
                        item.SourceBus = original.Value1;
                    }
                    if (item.DestinationBus == original.Value2 + BUSBAR_OFFSET)
                    {
                        item.DestinationBus = original.Value2;
                    }
                }
            }

            return updates;
        }



        /// <summary>
        /// Puts back each transformer source link that still equals its snapshot value plus
        /// SOURCE_OFFSET, meaning no source pass moved it. resetNumbering is not read and nothing
        /// is recorded.
        /// </summary>
        private List<UpdatedGenie> FinalizeSourceIDOffsets(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            foreach (var item in Transformers)
            {
                IEnumerable<OriginalValues> matches = _originalSourceValues.Where(x => x.PageName.Equals(item.PageName) && x.ANNum == item.AN_Number);
                if (matches.Count() == 1)
                {
                    OriginalValues original = matches.First();
                    if (item.SourceNum1 == original.Value1 + SOURCE_OFFSET)
                    {
                        item.SourceNum1 = original.Value1;
                    }
                    if (item.SourceNum2 == original.Value2 + SOURCE_OFFSET)
                    {
                        item.SourceNum2 = original.Value2;
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// Runs after the breakers are settled, against a snapshot of their numbers. An ATS number
        /// moves when a breaker holds it, when any ATS uses it in the other slot, or when another
        /// ATS shares it in the same slot. The ATS list is read live, so of two ATSs sharing
        /// BreakerNum1 5, the first moves and the second then finds 5 unique and keeps it.
        /// </summary>
        private List<UpdatedGenie> FixATSDuplicateIDs()
        {
            var updates = new List<UpdatedGenie>();

            var allBreakerNumbers = Breakers.Select(x => x.BreakerNum).ToHashSet();

            var atsRecs = ATSs.ToArray();
            for (int index = 0; index < atsRecs.Length; index++)
            {
                ATS item = atsRecs[index];

                // The other-slot test includes this ATS itself, so an ATS with both numbers 7
                // moves its first number, and its second, now unique, stays.
                bool changeNum1 = allBreakerNumbers.Contains(item.BreakerNum1) ||
                                  ATSs.Any(x => x.BreakerNum2 == item.BreakerNum1) ||
                                  ATSs.Where(x => x.BreakerNum1 == item.BreakerNum1).Count() > 1;

                if (changeNum1)
                {
                    // SetNextBreaker(false) skips every number held by a breaker or ATS, this
                    // item's own included, so the new number is always free.
                    SetNextBreaker(false);
                    if (item.BreakerNum1 != _NextBreaker)
                    {
                        updates.Add(new UpdatedGenie()
                        {
                            TypeOfGenie = GenieType.ATS,
                            ANNum = item.AN_Number,
                            PageName = item.PageName,
                            PropertyName = item.BreakerNumber1Key,
                            OriginalValue = item.BreakerNum1String,
                            NewValue = _NextBreaker.ToString(),
                        });
                        item.SetProperty(item.BreakerNumber1Key, _NextBreaker.ToString());
                    }
                }

                // Tested after the first number may have changed, so a clash that the first change
                // removed is not counted again.
                bool changeNum2 = allBreakerNumbers.Contains(item.BreakerNum2) ||
                                  ATSs.Any(x => x.BreakerNum1 == item.BreakerNum2) ||
                                  ATSs.Where(x => x.BreakerNum2 == item.BreakerNum2).Count() > 1;
                if (changeNum2)
                {
                    SetNextBreaker(false);
                    if (item.BreakerNum2 != _NextBreaker)
                    {
                        updates.Add(new UpdatedGenie()
                        {
                            TypeOfGenie = GenieType.ATS,
                            ANNum = item.AN_Number,
                            PageName = item.PageName,
                            PropertyName = item.BreakerNumber2Key,
                            OriginalValue = item.BreakerNum2String,
                            NewValue = _NextBreaker.ToString(),
                        });
                        item.SetProperty(item.BreakerNumber2Key, _NextBreaker.ToString());
                    }
                }
            }



            return updates;
        }

        /// <summary>
        /// Ordered by page, then by first breaker number. With resetNumbering both numbers of every
        /// ATS are replaced in turn, continuing from the last breaker number; otherwise only
        /// numbers of 0 or below are filled, with free numbers.
        /// </summary>
        private List<UpdatedGenie> FixATSInvalidIDs(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            foreach (var item in ATSs.OrderBy(x => x.PageName).ThenBy(x => x.BreakerNum1).ToArray())
            {
                if (resetNumbering || item.BreakerNum1 <= 0)
                {
                    SetNextBreaker(resetNumbering);
                    if (item.BreakerNum1 != _NextBreaker)
                    {
                        updates.Add(new UpdatedGenie()
                        {
                            TypeOfGenie = GenieType.ATS,
                            ANNum = item.AN_Number,
                            PageName = item.PageName,
                            PropertyName = item.BreakerNumber1Key,
                            OriginalValue = item.BreakerNum1String,
                            NewValue = _NextBreaker.ToString(),
                        });
                        item.SetProperty(item.BreakerNumber1Key, _NextBreaker.ToString());
                    }
                }
                if (resetNumbering || item.BreakerNum2 <= 0)
                {
                    SetNextBreaker(resetNumbering);
                    if (item.BreakerNum2 != _NextBreaker)
                    {
                        updates.Add(new UpdatedGenie()
                        {
                            TypeOfGenie = GenieType.ATS,
                            ANNum = item.AN_Number,
                            PageName = item.PageName,
                            PropertyName = item.BreakerNumber2Key,
                            OriginalValue = item.BreakerNum2String,
                            NewValue = _NextBreaker.ToString(),
                        });
                        item.SetProperty(item.BreakerNumber2Key, _NextBreaker.ToString());
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// Keeps the first breaker of each repeated number, in list order, and gives the rest free
        /// numbers. After a resetting FixBreakerInvalidIDs the breaker numbers are already
        /// distinct, so this only acts when numbers were kept.
        /// </summary>
        private List<UpdatedGenie> FixBreakerDuplicateIDs()
        {
            var updates = new List<UpdatedGenie>();


            var invalidRecs = Breakers.GroupBy(x => x.BreakerNum)
                                        .Where(g => g.Count() > 1)
                                        .ToArray();

            foreach (var breakerGroup in invalidRecs)
            {
                foreach (var item in breakerGroup.Skip(1))
                {
                    SetNextBreaker(false);
                    if (item.BreakerNum != _NextBreaker)
                    {
                        updates.Add(new UpdatedGenie()
                        {
                            TypeOfGenie = GenieType.Breaker,
                            ANNum = item.AN_Number,
                            PageName = item.PageName,
                            PropertyName = item.BreakerNumberKey,
                            OriginalValue = item.BreakerNumString,
                            NewValue = _NextBreaker.ToString(),
                        });
                        item.SetProperty(item.BreakerNumberKey, _NextBreaker.ToString());
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// With resetNumbering every breaker is renumbered 1..n in page-then-old-number order, with
        /// no skipping. Otherwise only breakers at 0 or below are picked, and each takes the next
        /// number that no breaker or ATS holds: numbers 1, 2, 0, 4 leave the 0 breaker with 3.
        /// </summary>
        private List<UpdatedGenie> FixBreakerInvalidIDs(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            foreach (var item in Breakers.Where(x => resetNumbering || x.BreakerNum <= 0)
                                         .OrderBy(x => x.PageName).ThenBy(x => x.BreakerNum)
                                         .ToArray())
            {
                SetNextBreaker(resetNumbering);
                // The counter advances even when the number is unchanged; only real changes are
                // logged and written.
                if (item.BreakerNum != _NextBreaker)
                {
                    updates.Add(new UpdatedGenie()
                    {
                        TypeOfGenie = GenieType.Breaker,
                        ANNum = item.AN_Number,
                        PageName = item.PageName,
                        PropertyName = item.BreakerNumberKey,
                        OriginalValue = item.BreakerNumString,
                        NewValue = _NextBreaker.ToString(),
                    });
                    item.SetProperty(item.BreakerNumberKey, _NextBreaker.ToString());
                }
            }

            return updates;
        }

        /// <summary>
        /// Keeps the first meter of each repeated number, in list order, and gives the rest meter
        /// numbers no meter holds.
        /// </summary>
        private List<UpdatedGenie> FixMeterDuplicateIDs()
        {
            var updates = new List<UpdatedGenie>();

            var invalidRecs = Meters.GroupBy(x => x.MeterNum)
                                        .Where(g => g.Count() > 1)
                                        .ToArray();

            foreach (var meterGroup in invalidRecs)
            {
                foreach (var item in meterGroup.Skip(1))
                {
                    SetNextMeter(false);
                    if (item.MeterNum != _NextMeter)
                    {
                        updates.Add(new UpdatedGenie()
                        {
                            TypeOfGenie = GenieType.Meter,
                            ANNum = item.AN_Number,
                            PageName = item.PageName,
                            PropertyName = item.MeterNumberKey,
                            OriginalValue = item.MeterNumString,
                            NewValue = _NextMeter.ToString(),
                        });
                        item.SetProperty(item.MeterNumberKey, _NextMeter.ToString());
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// With resetNumbering every meter is renumbered 1..n by page, then by old number;
        /// otherwise only meters at 0 or below get the next number no meter holds.
        /// </summary>
        private List<UpdatedGenie> FixMeterInvalidIDs(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            foreach (var item in Meters.Where(x => resetNumbering || x.MeterNum <= 0)
                                     .OrderBy(x => x.PageName).ThenBy(x => x.MeterNum)
                                     .ToArray())
            {
                SetNextMeter(resetNumbering);
                if (item.MeterNum != _NextMeter)
                {
                    updates.Add(new UpdatedGenie()
                    {
                        TypeOfGenie = GenieType.Meter,
                        ANNum = item.AN_Number,
                        PageName = item.PageName,
                        PropertyName = item.MeterNumberKey,
                        OriginalValue = item.MeterNumString,
                        NewValue = _NextMeter.ToString(),
                    });
                    item.SetProperty(item.MeterNumberKey, _NextMeter.ToString());
                }
            }

            return updates;
        }

        /// <summary>
        /// Fills a missing Active from busbars whose number equals the meter's monitored bus: on
        /// any page normally, but only on the meter's own page when resetNumbering is set. The
        /// value is copied only when exactly one distinct non-empty Active is found; none, or
        /// several, leave the meter unchanged.
        /// </summary>
        private List<UpdatedGenie> FixMeterLineActive(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            foreach (var item in Meters.Where(x => string.IsNullOrEmpty(x.Active)).ToArray())
            {
                var uniqueActiveStrings = Busbars.Where(x => x.BusbarNum == item.MonitoredBus &&
                                                             ((!resetNumbering) || (resetNumbering && x.PageName.Equals(item.PageName))) &&
                                                             x.Active.Length > 0)
                                                            .Select(x => x.Active)
                                                            .Distinct();


                // Example: two busbars numbered 4 with Active X and X give one distinct value,
                // which is copied; X and Y give two and nothing is set.
                if (uniqueActiveStrings.Count() == 1)
                {
                    var newActiveString = uniqueActiveStrings.First();
                    updates.Add(new UpdatedGenie()
                    {
                        TypeOfGenie = GenieType.Meter,
                        ANNum = item.AN_Number,
                        PageName = item.PageName,
                        PropertyName = item.ActiveKey,
                        OriginalValue = item.Active,
                        NewValue = newActiveString,
                    });
                    item.SetProperty(item.ActiveKey, newActiveString);
                }
            }

            return updates;
        }

        /// <summary>
        /// Keeps the first source of each repeated number and gives the rest free source numbers;
        /// transformer links to the shared number are left as they are.
        /// </summary>
        private List<UpdatedGenie> FixSourceDuplicateIDs()
        {
            var updates = new List<UpdatedGenie>();

            var invalidRecs = Sources.GroupBy(x => x.SourceNum)
                                        .Where(g => g.Count() > 1)
                                        .ToArray();

            foreach (var groupSource in invalidRecs)
            {
                foreach (var item in groupSource.Skip(1))
                {
                    SetNextSource(false);

                    if (item.SourceNum != _NextSource)
                    {
                        updates.Add(new UpdatedGenie()
                        {
                            TypeOfGenie = GenieType.Source,
                            ANNum = item.AN_Number,
                            PageName = item.PageName,
                            PropertyName = item.SourceNumberKey,
                            OriginalValue = item.SourceNumString,
                            NewValue = _NextSource.ToString(),
                        });
                        item.SetProperty(item.SourceNumberKey, _NextSource.ToString());
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// Renumbers sources and keeps the shifted transformer links in step. Sources picked by the
        /// reset rule take numbers from the counter in page-then-number order. With reset, links to
        /// a changed source follow it and are recorded, and links to a source that keeps its number
        /// come back quietly.
        /// </summary>
        private List<UpdatedGenie> FixSourceInvalidIDs(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            if (resetNumbering == false)
            {
                // Without reset, links to every positive source number are moved back unrecorded,
                // since those sources keep their numbers unless FixSourceDuplicateIDs moves them
                // later.
                foreach (var item in Sources.Where(x => x.SourceNum > 0))
                {
                    CorrectSourceIDForTransformers(item.SourceNum + SOURCE_OFFSET, item.SourceNum);
                }
            }

            // Example with reset: sources on page A numbered 7 and 3 become 1 (old 3) and 2 (old
            // 7), and transformer links shifted from 3 and 7 follow to 1 and 2.
            foreach (var item in Sources.Where(x => resetNumbering || x.SourceNum <= 0)
                                        .OrderBy(x => x.PageName).ThenBy(x => x.SourceNum)
                                        .ToArray())
            {
                SetNextSource(resetNumbering);
                bool changedNumber = (item.SourceNum != _NextSource);

                if (changedNumber)
                {
                    int originalID = item.SourceNum;
                    updates.Add(new UpdatedGenie()
                    {
                        TypeOfGenie = GenieType.Source,
                        ANNum = item.AN_Number,
                        PageName = item.PageName,
                        PropertyName = item.SourceNumberKey,
                        OriginalValue = item.SourceNumString,
                        NewValue = _NextSource.ToString(),
                    });
                    item.SetProperty(item.SourceNumberKey, _NextSource.ToString());

                    // Without reset, a changed source had number 0 or below, and no transformer
                    // link is moved for it here.
                    if (resetNumbering)
                    {
                        updates.AddRange(CorrectSourceIDForTransformers(originalID + SOURCE_OFFSET, _NextSource));
                    }
                }
                else
                {
                    // Reached only with reset, since otherwise the old number is at most 0 and
                    // always differs; the source keeps its number, but its links still have to
                    // come back from the shifted value.
                    CorrectSourceIDForTransformers(_NextSource + SOURCE_OFFSET, _NextSource);
                }
            }

            return updates;
        }

        private List<UpdatedGenie> FixSourceLineActive(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            foreach (var item in Sources.Where(x => string.IsNullOrEmpty(x.Active)).ToArray())
            {
                var uniqueActiveStrings = Busbars.Where(x => x.BusbarNum == item.BusbarNum &&
                                                            ((!resetNumbering) || (resetNumbering && x.PageName.Equals(item.PageName))) &&
                                                            x.Active.Length > 0)
                                                            .Select(x => x.Active)
                                                            .Distinct();


                if (uniqueActiveStrings.Count() == 1)
                {
                    var newActiveString = uniqueActiveStrings.First();
                    updates.Add(new UpdatedGenie()
                    {
                        TypeOfGenie = GenieType.Source,
                        ANNum = item.AN_Number,
                        PageName = item.PageName,
                        PropertyName = item.ActiveKey,
                        OriginalValue = item.Active,
                        NewValue = newActiveString,
                    });
                    item.SetProperty(item.ActiveKey, newActiveString);
                }
            }

            return updates;
        }

        /// <summary>
        /// Handles transformer source links still shifted after the source passes, taking only
        /// values strictly above SOURCE_OFFSET, so links that were 0 or below are skipped. With
        /// reset each such link gets a fresh number after the sources'. Without reset only links
        /// whose unshifted value is now a source number are moved to a free number, and the rest
        /// are left for FinalizeSourceIDOffsets to restore.
        /// </summary>
        private List<UpdatedGenie> FixTransformerInvalidIDs(bool resetNumbering)
        {
            var updates = new List<UpdatedGenie>();

            // Taken after the sources are renumbered, so it holds their new numbers.
            var sourceNumbers = Sources.Select(x => x.SourceNum).ToHashSet();

            foreach (var item in Transformers.Where(x => x.SourceNum1 > SOURCE_OFFSET || x.SourceNum2 > SOURCE_OFFSET)
                                             .OrderBy(x => x.PageName).ThenBy(x => x.SourceNum1)
                                             .ToArray())
            {
                // CorrectSourceIDForTransformers changes every transformer holding the same
                // shifted value, this one's second link included, so equal links stay equal and
                // are no longer above the offset when reached.
                if (item.SourceNum1 > SOURCE_OFFSET)
                {
                    if (resetNumbering || sourceNumbers.Contains(item.SourceNum1 - SOURCE_OFFSET))
                    {
                        SetNextSource(resetNumbering);

                        if ((item.SourceNum1 - SOURCE_OFFSET) != _NextSource)
                        {
                            updates.AddRange(CorrectSourceIDForTransformers(item.SourceNum1, _NextSource));
                        }
                        else
                        {
                            CorrectSourceIDForTransformers(item.SourceNum1, _NextSource);
                        }
                    }
                }
                if (item.SourceNum2 > SOURCE_OFFSET)
                {
                    if (resetNumbering || sourceNumbers.Contains(item.SourceNum2 - SOURCE_OFFSET))
                    {
                        SetNextSource(resetNumbering);

                        if ((item.SourceNum2 - SOURCE_OFFSET) != _NextSource)
                        {
                            updates.AddRange(CorrectSourceIDForTransformers(item.SourceNum2, _NextSource));
                        }
                        else
                        {
                            CorrectSourceIDForTransformers(item.SourceNum2, _NextSource);
                        }
                    }
                }
            }

            return updates;
        }

        /// <summary>
        /// The concatenation is lazy, so each enumeration reads the lists as they are at that
        /// moment. Its fixed order (breakers, busbars, meters, sources, transformers, ATSs) is the
        /// order in which genies are saved and decides the order of the hierarchy nodes.
        /// </summary>
        private IEnumerable<ABasicProperties> GetGenies()
        {
            return Breakers.OfType<ABasicProperties>()
                            .Concat(Busbars.OfType<ABasicProperties>())
                            .Concat(Meters.OfType<ABasicProperties>())
                            .Concat(Sources.OfType<ABasicProperties>())
                            .Concat(Transformers.OfType<ABasicProperties>())
                            .Concat(ATSs.OfType<ABasicProperties>());
        }

        /// <summary>
        /// Compares page names with the invariant culture, ignoring case; the returned delegate
        /// captures page.
        /// </summary>
        private static Func<ABasicProperties, bool> GetFilterByPage(string page)
        {
            return delegate (ABasicProperties x)
            {
                return x.PageName.Equals(page, StringComparison.InvariantCultureIgnoreCase);
            };
        }

        private static Func<ABasicProperties, bool> GetFilterByType(GenieType genieType)
        {
            return delegate (ABasicProperties x)
            {
                return x.TypeOfGenie == genieType;
            };
        }

        /// <summary>
        /// With reset the counter just steps by one, giving 1, 2, 3 whatever numbers exist. Without
        /// reset it keeps stepping past any number held by a breaker or by either slot of an ATS:
        /// from 4, with 5 and 6 taken, it ends at 7.
        /// </summary>
        private void SetNextBreaker(bool reset)
        {
            _NextBreaker++;
            if (reset)
            {
                return;
            }

            while (Breakers.Any(x => x.BreakerNum == _NextBreaker) ||
                   ATSs.Any(x => x.BreakerNum1 == _NextBreaker || x.BreakerNum2 == _NextBreaker))
            {
                _NextBreaker++;
            }
        }

        /// <summary>
        /// No skipping: busbar numbers are handed out in plain order, because this runs only in a
        /// resetting busbar run, where every busbar and leftover link is renumbered.
        /// </summary>
        private void SetNextBusbar()
        {
            _NextBusbar++;
        }

        /// <summary>
        /// Without reset it skips numbers held by any meter; other kinds' numbers are not
        /// considered.
        /// </summary>
        private void SetNextMeter(bool reset)
        {
            _NextMeter++;
            if (reset)
            {
                return;
            }

            while (Meters.Any(x => x.MeterNum == _NextMeter))
            {
                _NextMeter++;
            }
        }

        /// <summary>
        /// Without reset it skips numbers held by any source; transformer source links are not
        /// checked.
        /// </summary>
        private void SetNextSource(bool reset)
        {
            _NextSource++;
            if (reset)
            {
                return;
            }

            while (Sources.Any(x => x.SourceNum == _NextSource))
            {
                _NextSource++;
            }
        }

        /// <summary>
        /// Must run before the cross checks in Validate, which read the busbars' IsValid.
        /// </summary>
        private void ValidateIndividualGenies()
        {
            foreach (var item in GetGenies()) { item.Validate(); }
        }

        /// <summary>
        /// Sets DuplicateBreaker when either number is held by a breaker, sits in the other slot of
        /// any ATS (this one included), or is shared with another ATS in the same slot.
        /// NoSourceOrDestinationBus is set only when none of the three bus links is found in any
        /// set; one linked bus is enough to avoid it.
        /// </summary>
        private void ValidateATSs(HashSet<int> busbarNumbers, HashSet<int> sourceBusbars, HashSet<int> transformerSource, HashSet<int> transformerDest, HashSet<int> breakerSource, HashSet<int> breakerDest, HashSet<int> meterBusbars)
        {
            foreach (var item in ATSs)
            {
                bool hasDuplicateBreakerNumbers = Breakers.Any(x => x.BreakerNum == item.BreakerNum1 ||
                                                                    x.BreakerNum == item.BreakerNum2) ||
                                                  ATSs.Any(x => x.BreakerNum1 == item.BreakerNum2 ||
                                                                x.BreakerNum2 == item.BreakerNum1) ||
                                                  ATSs.Where(x => x.BreakerNum1 == item.BreakerNum1).Count() > 1 ||
                                                  ATSs.Where(x => x.BreakerNum2 == item.BreakerNum2).Count() > 1;
                if (hasDuplicateBreakerNumbers)
                {
                    item.SetCondition(GenieCondition.DuplicateBreaker);
                }

                if (!busbarNumbers.Contains(item.SourceBus1) && !sourceBusbars.Contains(item.SourceBus1) &&
                    !transformerSource.Contains(item.SourceBus1) && !transformerDest.Contains(item.SourceBus1) &&
                    !breakerDest.Contains(item.SourceBus1) && !meterBusbars.Contains(item.SourceBus1) &&
                    !busbarNumbers.Contains(item.SourceBus2) && !sourceBusbars.Contains(item.SourceBus2) &&
                    !transformerSource.Contains(item.SourceBus2) && !transformerDest.Contains(item.SourceBus2) &&
                    !breakerDest.Contains(item.SourceBus2) && !meterBusbars.Contains(item.SourceBus2) &&
                    !busbarNumbers.Contains(item.DestinationBus) && !sourceBusbars.Contains(item.DestinationBus) &&
                    !transformerSource.Contains(item.DestinationBus) && !transformerDest.Contains(item.DestinationBus) &&
                    !breakerSource.Contains(item.DestinationBus) && !meterBusbars.Contains(item.DestinationBus))
                {
                    item.SetCondition(GenieCondition.NoSourceOrDestinationBus);
                }
            }
        }

        /// <summary>
        /// Groups breakers by number, and a whole group is flagged when it has more than one member
        /// or an ATS uses that number. A breaker's source bus is looked for among destinations but
        /// not sources, and its destination among sources but not destinations, because its own
        /// values are in those sets. Both buses must be missing for NoSourceOrDestinationBus.
        /// </summary>
        private void ValidateBreakers(HashSet<int> busbarNumbers, HashSet<int> sourceBusbars, HashSet<int> transformerSource, HashSet<int> transformerDest, HashSet<int> breakerSource, HashSet<int> breakerDest, HashSet<int> meterBusbars)
        {
            var breakerNumberGroups = Breakers.GroupBy(x => x.BreakerNum);
            foreach (var breakerGroup in breakerNumberGroups)
            {
                var hasDuplicateBreakerNumbers = breakerGroup.Count() != 1 || ATSs.Any(x => x.BreakerNum1 == breakerGroup.Key || x.BreakerNum2 == breakerGroup.Key);

                foreach (var item in breakerGroup)
                {
                    if (hasDuplicateBreakerNumbers)
                    {
                        item.SetCondition(GenieCondition.DuplicateBreaker);
                    }

                    if (!busbarNumbers.Contains(item.SourceBus) && !sourceBusbars.Contains(item.SourceBus) &&
                        !transformerSource.Contains(item.SourceBus) && !transformerDest.Contains(item.SourceBus) &&
                        !breakerDest.Contains(item.SourceBus) && !meterBusbars.Contains(item.SourceBus) &&
                        !busbarNumbers.Contains(item.DestinationBus) && !sourceBusbars.Contains(item.DestinationBus) &&
                        !transformerSource.Contains(item.DestinationBus) && !transformerDest.Contains(item.DestinationBus) &&
                        !breakerSource.Contains(item.DestinationBus) && !meterBusbars.Contains(item.DestinationBus))
                    {
                        item.SetCondition(GenieCondition.NoSourceOrDestinationBus);
                    }
                }
            }
        }

        /// <summary>
        /// Sets DuplicateMeter for repeated meter numbers and DuplicateBusbar when more than one
        /// meter monitors the same bus. NoBusbar is set when the monitored bus is neither a Good
        /// busbar nor a transformer or breaker link.
        /// </summary>
        private void ValidateMeters(HashSet<int> busbarNumbers, HashSet<int> sourceBusbars, HashSet<int> transformerSource, HashSet<int> transformerDest, HashSet<int> breakerSource, HashSet<int> breakerDest)
        {
            var meterNumGroupings = Meters.GroupBy(x => x.MeterNum);
            foreach (var meterGroup in meterNumGroupings)
            {
                var hasDuplicateMeterNumbers = meterGroup.Count() != 1;

                foreach (var item in meterGroup)
                {
                    if (hasDuplicateMeterNumbers)
                    {
                        item.SetCondition(GenieCondition.DuplicateMeter);
                    }

                    // The count includes this meter, so every meter on a shared bus gets the flag.
                    if (Meters.Where(x => x.MonitoredBus == item.MonitoredBus).Count() > 1)
                    {
                        item.SetCondition(GenieCondition.DuplicateBusbar);
                    }

                    if (!busbarNumbers.Contains(item.MonitoredBus) && !transformerSource.Contains(item.MonitoredBus) &&
                        !transformerDest.Contains(item.MonitoredBus) && !breakerSource.Contains(item.MonitoredBus) &&
                        !breakerDest.Contains(item.MonitoredBus))
                    {
                        item.SetCondition(GenieCondition.NoBusbar);
                    }
                }
            }
        }

        /// <summary>
        /// Sets DuplicateSource for repeated source numbers and NoBusbar when the source's bus
        /// matches no Good busbar and no transformer or breaker link. DuplicateBusbar is set on
        /// every source sharing a bus number, on top of any other flag.
        /// </summary>
        private void ValidateSources(HashSet<int> busbarNumbers, HashSet<int> transformerSource, HashSet<int> transformerDest, HashSet<int> breakerSource, HashSet<int> breakerDest, HashSet<int> meterBusbars)
        {
            var sourceNumGroupings = Sources.GroupBy(x => x.SourceNum);
            foreach (var sourceGroup in sourceNumGroupings)
            {
                var hasDuplicateSourceNumbers = sourceGroup.Count() != 1;

                foreach (var item in sourceGroup)
                {
                    if (hasDuplicateSourceNumbers)
                    {
                        item.SetCondition(GenieCondition.DuplicateSource);
                    }

                    if (!busbarNumbers.Contains(item.BusbarNum) && !transformerSource.Contains(item.BusbarNum) &&
                        !transformerDest.Contains(item.BusbarNum) && !breakerSource.Contains(item.BusbarNum) &&
                        !breakerDest.Contains(item.BusbarNum))
                    {
                        item.SetCondition(GenieCondition.NoBusbar);
                    }

                    if (Sources.Where(x => x.BusbarNum == item.BusbarNum).Count() > 1)
                    {
                        item.SetCondition(GenieCondition.DuplicateBusbar);
                    }
                }
            }
        }

        /// <summary>
        /// Transformers are checked only for links. One is flagged when neither its source bus nor
        /// its destination bus is found; the source bus is not looked for among transformer
        /// sources, nor the destination among transformer destinations, since those sets hold its
        /// own values.
        /// </summary>
        private void ValidateTransformers(HashSet<int> busbarNumbers, HashSet<int> sourceBusbars, HashSet<int> transformerSource, HashSet<int> transformerDest, HashSet<int> breakerSource, HashSet<int> breakerDest, HashSet<int> meterBusbars)
        {
            foreach (var item in Transformers)
            {
                if (!busbarNumbers.Contains(item.SourceBus) && !sourceBusbars.Contains(item.SourceBus) &&
                    !transformerDest.Contains(item.SourceBus) && !breakerSource.Contains(item.SourceBus) &&
                    !breakerDest.Contains(item.SourceBus) && !meterBusbars.Contains(item.SourceBus) &&
                    !busbarNumbers.Contains(item.DestinationBus) && !sourceBusbars.Contains(item.DestinationBus) &&
                    !transformerSource.Contains(item.DestinationBus) && !breakerSource.Contains(item.DestinationBus) &&
                    !breakerDest.Contains(item.DestinationBus) && !meterBusbars.Contains(item.DestinationBus))
                {
                    item.SetCondition(GenieCondition.NoSourceOrDestinationBus);
                }
            }
        }
    }
}
