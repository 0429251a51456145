/*
 * Merges one markup container into another, matching issues by their topic Guid and changing the
 * first container in place. Merge first asks ContainerModified whether the two containers differ
 * at all. If they do, each issue found in both is merged pairwise through AutoMerge, and each
 * issue found only in B is added to A. Then A's header entries and viewpoints that lack
 * identifiers are cleaned out. AutoMerge takes B's critical topic fields only when B's topic is
 * newer, then runs the uncritical pass, where topic links, comments, viewpoints and header files
 * each go through their own *Modified check before they are merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace pelriVio.BCF
{
    /// <summary>
    /// Extension and helper methods that change the first argument (A) using the second (B). B's
    /// objects are placed into A by reference, so after a merge the two can share topics, comments,
    /// viewpoints and headers.
    /// </summary>
    public static class IssueMerge
    {
        /// <summary>
        /// Merges b into a
        /// </summary>
        public static void Merge(this MarkupContainer containerA, MarkupContainer containerB)
        {
            // When both containers hold the same set of Guids and no shared pair differs, no
            // merging is done and only the cleanup below runs.
            if (ContainerModified(containerA, containerB))
            {
                // Find intersect and merge
                var intersectGuidsAB = containerA.Issues.Select(i => i.Topic.Guid).Intersect(containerB.Issues.Select(i => i.Topic.Guid)).ToList();
                // Intersect gives each shared Guid once, so each shared issue is merged a single
                // time.
                foreach (var guid in intersectGuidsAB)
                {
                    // First takes the earliest issue with this Guid, so if a container repeats a
                    // Guid, only its first occurrence is merged.
                    Markup mA = containerA.Issues.First(i => i.Topic.Guid == guid);
                    Markup mB = containerB.Issues.First(i => i.Topic.Guid == guid);

                    // AutoMerge changes mA itself, so containerA sees the result without anything
                    // being written back.
                    AutoMerge(mA, mB);
                }

                // Set the topics that differ in B
                foreach (var t in containerB.Issues.Where(i => !intersectGuidsAB.Contains(i.Topic.Guid)))
                {
                    // The same Markup instance from B is added, so A and B share it afterwards.
                    containerA.Add(t);
                }
            }

            // Runs whether or not any merging took place.
            CleanViewpointsAndHeader(containerA);
        }
        /// <summary>
        /// Auto merge of two markups
        /// </summary>
        public static void AutoMerge(this Markup markupA, Markup markupB)
        {
            // Decide on the most critical merge (e.g. when mA is older than mB and its important datas have been modified)
            if (markupB.Topic.ModifiedDate > markupA.Topic.ModifiedDate)
            {
                // The comparison is strict and ignores ModifiedDateSpecified, so equal dates keep
                // A's critical fields.
                ForceCriticalParts(markupA, markupB);
            }

            // Merge other less critical parts
            MergeUncriticalParts(markupA, markupB);
        }

        /// <summary>
        /// Merges the important part of markupB with the important part of markupA
        /// </summary>
        public static void ForceCriticalParts(this Markup markupA, Markup markupB)
        {
            // Flag if the mA was modified at all
            bool modified = false;

            // If critical parts differ, take markupB to ensure newest modifications will be taken
            if (IssueCriticallyModified(markupA, markupB))
            {
                // Copies B's critical topic fields over A's field by field.
                TopicCriticalMerge(markupA, markupB);
                modified = true;
            }
                        
            // Set updated date
            if (modified)
            {
                // The Specified flag is set together with the date so that the new timestamp
                // counts as present.
                markupA.Topic.ModifiedDateSpecified = true;
                // Local current time. If this stamp is set during AutoMerge, A's date now almost
                // surely differs from B's, so TopicModified in the following uncritical pass sees
                // a change and the topic merge runs.
                markupA.Topic.ModifiedDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Merges the uncritical part of markup b into markup a
        /// </summary>
        public static void MergeUncriticalParts(this Markup markupA, Markup markupB)
        {
            // Flag if the mA was modified at all
            bool modified = false;

            // Update the TopicData
            if (TopicModified(markupA, markupB))
            {
                // The check compares only ModifiedDate values, so the topic merge runs whenever
                // the dates differ, even if no link or label actually changed.
                TopicUncriticalMerge(markupA, markupB);
                modified = true;
            }

            // Update the Comments
            if (CommentsModified(markupA, markupB))
            {
                // CommentsModified compares by position, so the same comments in a different order
                // also trigger a merge.
                CommentMerge(markupA, markupB);
                modified = true;
            }

            // Update the ViewPoints
            if (ViewPointsModified(markupA, markupB))
            {
                // Only viewpoint Guids by position are checked, so a change inside a viewpoint
                // with the same Guid does not trigger this merge.
                ViewPointMerge(markupA, markupB);
                modified = true;
            }

            // Update the Header Files
            if (HeaderModified(markupA, markupB))
            {
                // HeaderModified compares only dates by position, so header entries whose
                // identifiers differ but whose dates match do not trigger this merge.
                HeaderMerge(markupA, markupB);
                modified = true;
            }

            // Set updated date
            if (modified)
            {
                // The stamp is set once, however many of the four parts were merged.
                markupA.Topic.ModifiedDateSpecified = true;
                markupA.Topic.ModifiedDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Removes header entries that have neither identifier and viewpoints that have no Guid,
        /// across every issue in the container. Null issues are skipped.
        /// </summary>
        private static void CleanViewpointsAndHeader(this MarkupContainer container)
        {
            // Clean up null entries
            foreach (var issue in container.Issues)
            {
                if ( issue?.Header != null)
                {
                    // Filtering happens only when some entry lacks IfcProject and some entry,
                    // which may be a different one, lacks IfcSpatialStructureElement. For example,
                    // a header made of {P,null} and {null,S} passes both checks, but the filter
                    // keeps both entries because each has one identifier.
                    if (issue.Header.Any(h => h.IfcProject == null))
                    {
                        if (issue.Header.Any(h => h.IfcSpatialStructureElement == null))
                        {
                            var headerFile = issue.Header.Where(h => h.IfcProject != null
                                                           || h.IfcSpatialStructureElement != null).ToArray();
                            // An empty result is stored as null rather than as an empty array.
                            issue.Header = (headerFile.Length == 0) ? null : headerFile;
                        }
                    }
                }

                // Delete viewpoints without guid
                if (issue?.Viewpoints != null)
                {
                    // Viewpoints with an empty or null Guid are dropped. An emptied array
                    // becomes null.
                    if (issue.Viewpoints.Any(v => string.IsNullOrEmpty(v.Guid)))
                    {
                        var viewpoints = issue.Viewpoints.Where(v => !string.IsNullOrEmpty(v.Guid)).ToArray();
                        issue.Viewpoints = (viewpoints.Length == 0) ? null : viewpoints;
                    }
                }
            }

        }

        /// <summary>
        /// Gives the viewpoints consecutive Index values starting at 0. If every viewpoint has an
        /// index, they are ordered by it. If only some do, the indexed ones come first in index
        /// order and the rest follow, sorted by Viewpoint. If none do, all are sorted by Viewpoint.
        /// Example: indexes 5 and 2 plus two unindexed viewpoints named b and a give the order 2,
        /// 5, a, b, which is renumbered 0, 1, 2, 3.
        /// </summary>
        private static void ReIndexViewPoint(this Markup markup)
        {
            // Set order of viewpoints
            int counter = 0;
            // Requires Viewpoints to be non-null. The list holds the same objects, so the indexes
            // set below change the markup's viewpoints directly.
            List<ViewPoint> list = markup.Viewpoints.ToList();

            // Sort the list of Views by their guid
            list.Sort(delegate (ViewPoint v1, ViewPoint v2)
            {
                return v1.Guid.CompareTo(v2.Guid);
            });

            if (list.TrueForAll(v => v.IndexSpecified))
            {
                list.Sort(delegate (ViewPoint v1, ViewPoint v2)
                {
                    return v1.Index.CompareTo(v2.Index);
                });
            }
            else if (list.Any(v => v.IndexSpecified))
            {
                List<ViewPoint> indexedOnly = list.Where(v => v.IndexSpecified).ToList();
                indexedOnly.Sort(delegate (ViewPoint v1, ViewPoint v2)
                {
                    return v1.Index.CompareTo(v2.Index);
                });

                List<ViewPoint> unindexed = list.Where(v => !v.IndexSpecified).ToList();
                unindexed.Sort(delegate (ViewPoint v1, ViewPoint v2)
                {
                    return v1.Viewpoint.CompareTo(v2.Viewpoint);
                });

                // Indexed viewpoints always come before unindexed ones in the result, whatever
                // their sort values.
                list = indexedOnly.Union(unindexed).ToList();
                // After renumbering, every viewpoint counts as indexed.
                list.ForEach(v => v.IndexSpecified = true);
            }
            else
            {
                list.Sort(delegate (ViewPoint v1, ViewPoint v2)
                {
                    return v1.Viewpoint.CompareTo(v2.Viewpoint);
                });

                list.ForEach(v => v.IndexSpecified = true);
            }

            // Earlier index values are discarded. Only the relative order survives, for example 3,
            // 7, 10 become 0, 1, 2.
            foreach (ViewPoint v in list)
            {
                v.Index = counter;
                counter++;
            }
        }

        /// <summary>
        /// Same ordering scheme as ReIndexViewPoint, applied to topics. Title is the fallback key,
        /// and the container is rebuilt in the new order.
        /// </summary>
        private static void ReIndexTopics(this MarkupContainer container)
        {
            // Set order of topics
            int counter = 0;
            // Works on a copy of the issue list so the container can be cleared and refilled
            // afterwards.
            List<Markup> list = new List<Markup>(container.Issues);

            // Sort the list of topics by their guid
            list.Sort(delegate (Markup i1, Markup i2)
            {
                return i1.Topic.Guid.CompareTo(i2.Topic.Guid);
            });

            // Issues are collected in a separate container first and then copied back into the
            // original one.
            MarkupContainer reindexed = new MarkupContainer();

            if (list.TrueForAll(i => i.Topic.IndexSpecified))
            {
                list.Sort(delegate (Markup i1, Markup i2)
                {
                    return i1.Topic.Index.CompareTo(i2.Topic.Index);
                });
            }
            else if (list.Any(i => i.Topic.IndexSpecified))
            {
                List<Markup> indexedOnly = list.Where(i => i.Topic.IndexSpecified).ToList();
                indexedOnly.Sort(delegate (Markup i1, Markup i2)
                {
                    return i1.Topic.Index.CompareTo(i2.Topic.Index);
                });

                List<Markup> unindexed = list.Where(i => !i.Topic.IndexSpecified).ToList();
                unindexed.Sort(delegate (Markup i1, Markup i2)
                {
                    return i1.Topic.Title.CompareTo(i2.Topic.Title);
                });

                // Indexed topics always come before unindexed ones, for example indexes 4 and 1
                // plus titles B and A give 1, 4, A, B, which becomes 0, 1, 2, 3.
                list = indexedOnly.Union(unindexed).ToList();
                list.ForEach(i => i.Topic.IndexSpecified = true);
            }
            else
            {
                list.Sort(delegate (Markup i1, Markup i2)
                {
                    return i1.Topic.Title.CompareTo(i2.Topic.Title);
                });

                list.ForEach(i => i.Topic.IndexSpecified = true);
            }

            foreach (var issue in list)
            {
                issue.Topic.Index = counter;
                counter++;

                // Finally add topic to the new container
                reindexed.Add(issue);
            }

            // Clear followed by Add keeps the same container object, so callers holding a
            // reference to it see the new order.
            container.Clear();
            foreach (var issue in reindexed.Issues)
                container.Add(issue);
        }
        

        /// <summary>
        /// B's values overwrite A's, nulls included, with no date comparison. The caller decides
        /// when this runs.
        /// </summary>
        private static void TopicCriticalMerge(this Markup markupA, Markup markupB)
        {
            Topic topicA = markupA.Topic;
            Topic topicB = markupB.Topic;

            // If one of both topics if null, simply return the other one
            if (topicA == null || topicB == null)
            {
                // If either topic is null, A receives the one that is not null.
                markupA.Topic = topicA ?? topicB;
            }

            topicA.AssignedTo = topicB.AssignedTo;
            topicA.Description = topicB.Description;
            topicA.DueDate = topicB.DueDate;
            topicA.DueDateSpecified = topicB.DueDateSpecified;
            topicA.Priority = topicB.Priority;
            topicA.Stage = topicB.Stage;
            topicA.Title = topicB.Title;
            topicA.TopicStatus = topicB.TopicStatus;
            topicA.TopicType = topicB.TopicType;
        }

        /// <summary>
        /// Merges the non-critical topic data. Links and references are combined and deduplicated,
        /// with A's entries first, while BimSnippet is simply taken from B.
        /// </summary>
        private static void TopicUncriticalMerge(this Markup markupA, Markup markupB)
        {
            Topic topicA = markupA.Topic;
            Topic topicB = markupB.Topic;

            // If one of both topics if null, simply return the other one
            if (topicA == null || topicB == null)
            {
                // When only B's topic is null, A keeps its own topic, and nothing else is merged
                // in either case.
                if (topicA == null)
                {
                    markupA.Topic = topicB;
                }

                return;
            }
            
            // Always taken from B, even when B's snippet is null.
            topicA.BimSnippet = topicB.BimSnippet;

            // Merge Labels
            if (topicA.Labels != null && topicB.Labels != null)
            {
                // Union keeps A's order and removes duplicates by equality, for example labels
                // {x,y} and {y,z} give {x,y,z}.
                topicA.Labels = topicA.Labels.Union(topicB.Labels).ToArray();
            }
            else
            {
                // A null B leaves A's labels as they are. Only a null A is filled from B.
                if (topicA.Labels == null)
                {
                    topicA.Labels = topicB.Labels;
                }
            }

            // Merge ReferenceLink
            if (topicA.ReferenceLink != null && topicB.ReferenceLink != null)
            {
                topicA.ReferenceLink = topicA.ReferenceLink.Union(topicB.ReferenceLink).ToArray();
            }
            else
            {
                if (topicA.ReferenceLink == null)
                {
                    topicA.ReferenceLink = topicB.ReferenceLink;
                }
            }

            // Merge DocumentReferences
            if (topicA.DocumentReference != null && topicB.DocumentReference != null)
            {
                var list = topicA.DocumentReference.ToList();

                foreach (var docRef in topicB.DocumentReference)
                {
                    // Duplicates are found by Guid alone, so A's reference wins over a B reference
                    // with the same Guid, even if B's differs in other fields.
                    if (!list.Any(reference => reference.Guid == docRef.Guid))
                    {
                        list.Add(docRef);
                    }
                }

                topicA.DocumentReference = list.ToArray();
            }
            else
            {
                if (topicA.DocumentReference == null)
                {
                    topicA.DocumentReference = topicB.DocumentReference;
                }
            }

            // Merge RelatedTopics
            if (topicA.RelatedTopic != null && topicB.RelatedTopic != null)
            {
                var list = topicA.RelatedTopic.ToList();
                foreach (var refTop in topicB.RelatedTopic)
                {
                    // Same Guid-based rule as for document references. A keeps its entries and
                    // only gains related topics it does not already have.
                    if (!list.Any(top => top.Guid == refTop.Guid))
                    {
                        list.Add(refTop);
                    }
                }
                topicA.RelatedTopic = list.ToArray();
            }
            else
            {
                if (topicA.RelatedTopic == null)
                {
                    topicA.RelatedTopic = topicB.RelatedTopic;
                }
            }
        }
        

        /// <summary>
        /// Merges comments keyed by the pair (comment Guid, viewpoint Guid). For keys found in
        /// both, the newer comment wins. Comments found only in B are appended, and the result is
        /// sorted by Date.
        /// </summary>
        private static void CommentMerge(this Markup markupA, Markup markupB)
        {
            var cA = markupA.Comment;
            var cB = markupB.Comment;

            // If one of both comments is null, simply return the other one
            if (cA == null || cB == null)
                markupA.Comment = cA ?? cB;

            else
            {
                // Find guids that exist in A and in B
                // Comment guids may be duplicated, so a match also requires the same ViewPoint.
                // Comments without ViewPoint have a null ViewPoint.Guid.
                var intersectGuidsAB = cA.Select(c => Tuple.Create(c.Guid, c.Viewpoint?.Guid)).ToList().Intersect(cB.Select(c => Tuple.Create(c.Guid, c.Viewpoint?.Guid)).ToList()).ToList();
                // For each, copy the newer version
                foreach (var guid in intersectGuidsAB)
                {
                    // Tuple equality compares values, so a null viewpoint Guid matches another
                    // null. If a key repeats within one array, only its first comment is paired.
                    var cGuidA = cA.First(c => c.Guid == guid.Item1 && c.Viewpoint?.Guid == guid.Item2);
                    var cGuidB = cB.First(c => c.Guid == guid.Item1 && c.Viewpoint?.Guid == guid.Item2);
                    // B replaces A when both dates are set and B's is later, or when only B's is
                    // set. Example: A dated the 1st and B dated the 2nd gives B; if neither has a
                    // date, A stays.
                    if (cGuidA.ModifiedDateSpecified && cGuidB.ModifiedDateSpecified && (cGuidB.ModifiedDate.CompareTo(cGuidA.ModifiedDate) > 0)
                        || !cGuidA.ModifiedDateSpecified && cGuidB.ModifiedDateSpecified
                        )
                        cA[Array.IndexOf(cA, cGuidA)] = cGuidB;   // strict > comparison: for equal dates, mergeA will prevail
                }

                // Then merge by Union. Union does not consider Comment duplicates, since we have already substituted
                //   the new versions.
                var markupCommentsMerge = cA.Union(cB.Where(c => !intersectGuidsAB.Contains(Tuple.Create(c.Guid, c.Viewpoint?.Guid)))).ToList();
                // List.Sort is not stable, so comments with equal Date may come out in any order
                // relative to each other.
                markupCommentsMerge.Sort((c1, c2) => c1.Date.CompareTo(c2.Date));
                markupA.Comment = markupCommentsMerge.ToArray();
            }
        }

        /// <summary>
        /// Keeps all of A's viewpoints and appends B's viewpoints whose Guid A does not have. On a
        /// Guid clash A's viewpoint wins, whatever B's contents are.
        /// </summary>
        private static void ViewPointMerge(this Markup markupA, Markup markupB)
        {
            ViewPoint[] viewpointsA = markupA.Viewpoints;
            ViewPoint[] viewpointsB = markupB.Viewpoints;

            // If one of the viewpoints are null, simply return the other one
            if (viewpointsA == null || viewpointsB == null)
            {
                // If either array is null, A gets the non-null one, possibly B's own array
                // instance.
                markupA.Viewpoints = viewpointsA ?? viewpointsB;

                return;
            }

            // Union also removes entries that are equal by default equality, on top of the Guid
            // filter.
            ViewPoint[] viewpointsMerge = viewpointsA.Union(viewpointsB.Where(v => 
                                                    !viewpointsA.Select(view => view.Guid).Contains(v.Guid))).ToArray();

            markupA.Viewpoints = viewpointsMerge;
        }

        /// <summary>
        /// Merges header files keyed by the pair (IfcProject, IfcSpatialStructureElement), using
        /// the same newer-date rule as comments, and then appends B's entries that have no matching
        /// key in A.
        /// </summary>
        private static void HeaderMerge(this Markup markupA, Markup markupB)
        {
            HeaderFile[] headerA = markupA.Header;
            HeaderFile[] headerB = markupB.Header;

            // If one of both header file arrays is null, simply return the other one
            if (headerA == null || headerB == null)
            {
                // If either array is null, A gets the non-null one, possibly B's own array
                // instance.
                markupA.Header = headerA ?? headerB;
                return;
            }

            // Find guids that exist in A and in B
            var intersectGuidsAB = headerA.Select(h => Tuple.Create(h.IfcProject, h.IfcSpatialStructureElement)).ToList().Intersect(headerB.Select(h => Tuple.Create(h.IfcProject, h.IfcSpatialStructureElement)).ToList()).ToList();
            // For each, copy the newer version
            foreach (var guid in intersectGuidsAB)
            {
                var headerFileA = headerA.First(h => h.IfcProject == guid.Item1 && h.IfcSpatialStructureElement == guid.Item2);
                var headerFileB = headerB.First(h => h.IfcProject == guid.Item1 && h.IfcSpatialStructureElement == guid.Item2);
                // B's entry replaces A's when both dates are set and B's is later, or when only
                // B's date is set. Equal dates keep A.
                if (headerFileA.DateSpecified && headerFileB.DateSpecified && (headerFileB.Date.CompareTo(headerFileA.Date) > 0)
                    || !headerFileA.DateSpecified && headerFileB.DateSpecified
                    )
                    headerA[Array.IndexOf(headerA, headerFileA)] = headerFileB;
            }
            // Merge by Union
            var headerMerge = headerA.Union(headerB.Where(h => !intersectGuidsAB.Contains(Tuple.Create(h.IfcProject, h.IfcSpatialStructureElement)))).ToArray();

            // A receives a new array made of its own (possibly replaced) entries followed by B's
            // new ones.
            markupA.Header = headerMerge;
        }
        

        private static bool TopicModified(Markup markupA, Markup markupB)
        {
            var topicA = markupA.Topic;
            var topicB = markupB.Topic;

            if (topicA == null || topicB == null)
            {
                // Two null topics count as unchanged, while exactly one null topic counts as
                // changed.
                return topicA != null || topicB != null;
            }

            // The dates are compared only if at least one side has its date flagged as present.
            // Two unflagged topics never count as modified, even when their date values differ.
            return (topicA.ModifiedDateSpecified || topicB.ModifiedDateSpecified) && topicA.ModifiedDate != topicB.ModifiedDate;
        }

        private static bool CommentsModified(Markup markupA, Markup markupB)
        {
            var commentsA = markupA.Comment;
            var commentsB = markupB.Comment;

            if (commentsA == null || commentsB == null)
            {
                return commentsA != null || commentsB != null;
            }

            // A different count is enough to report a change without looking at any comment.
            if (commentsA.Length != commentsB.Length)
            {
                return true;
            }

            for (int i = 0; i < commentsA.Length; i++)
            {
                Comment commentA = commentsA[i];
                Comment commentB = commentsB[i];

                // The comparison is by position, so the same comments in a different order count
                // as modified.
                if (commentA.Guid != commentB.Guid || commentA.Viewpoint?.Guid != commentB.Viewpoint?.Guid)
                {
                    return true;
                }

                // Dates are compared only when at least one of the pair has its date flagged as
                // present.
                if (commentA.ModifiedDateSpecified || commentB.ModifiedDateSpecified)
                {
                    if (commentA.ModifiedDate != commentB.ModifiedDate)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool ViewPointsModified(Markup markupA, Markup markupB)
        {
            var viewpointsA = markupA.Viewpoints;
            var viewpointsB = markupB.Viewpoints;

            if (viewpointsA == null || viewpointsB == null)
            {
                return viewpointsA != null || viewpointsB != null;
            }

            if (viewpointsA.Length != viewpointsB.Length)
            {
                return true;
            }

            for (int i = 0; i < viewpointsA.Length; i++)
            {
                ViewPoint viewA = viewpointsA[i];
                ViewPoint viewB = viewpointsB[i];

                // Only Guids are compared, position by position. No other viewpoint content is
                // checked.
                if (viewA.Guid != viewB.Guid)
                {
                    return true;
                }
            }

            return false;
        }

        private static bool HeaderModified(Markup markupA, Markup markupB)
        {
            var headerA = markupA.Header;
            var headerB = markupB.Header;

            if (headerA == null || headerB == null)
            {
                return headerA != null || headerB != null;
            }

            if (headerA.Length != headerB.Length)
            {
                return true;
            }

            for (int i = 0; i < headerA.Length; i++)
            {
                HeaderFile fileA = headerA[i];
                HeaderFile fileB = headerB[i];

                // Only dates are compared, position by position. The project and element
                // identifiers are not checked.
                if (fileA.DateSpecified || fileB.DateSpecified)
                {
                    if (fileA.Date != fileB.Date)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool ContainerModified(MarkupContainer containerA, MarkupContainer containerB)
        {
            var issuesA = containerA.Issues;
            var issuesB = containerB.Issues;

            // Requires every issue to have a non-null Topic, since its Guid is read directly.
            string[] intersectGuidsAB = issuesA.Select(i => i.Topic.Guid).Intersect(issuesB.Select(i => i.Topic.Guid)).ToArray();

            // This holds only when both containers have the same distinct Guids with no repeats.
            // Example: 3 issues each but only 2 shared Guids gives 2 ≠ 3, so the containers count
            // as modified.
            if (intersectGuidsAB.Length == issuesA.Count && intersectGuidsAB.Length == issuesB.Count)
            {
                foreach (var guid in intersectGuidsAB)
                {
                    // With no repeats, First finds the single issue carrying this Guid.
                    Markup markupA = issuesA.First(i => i.Topic.Guid == guid);
                    Markup markupB = issuesB.First(i => i.Topic.Guid == guid);

                    if (IssueModified(markupA, markupB))
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Checks if an issue was modified at all (Header, Topic, Comments, Viewpoints)
        /// </summary>
        public static bool IssueModified(Markup issueA, Markup issueB)
        {
            // Two null issues count as unchanged, while exactly one null issue counts as changed.
            if (issueA == null || issueB == null)
            {
                return issueA != null || issueB != null;
            }

            // The checks short-circuit in this order, so the first difference found ends the
            // comparison.
            return TopicModified(issueA, issueB) ||
                HeaderModified(issueA, issueB) ||
                CommentsModified(issueA, issueB) ||
                ViewPointsModified(issueA, issueB);
        }

        /// <summary>
        /// Compares the eight fields that TopicCriticalMerge copies, using each type's != operator.
        /// DueDate is compared regardless of DueDateSpecified. Unlike IssueModified, a null issue
        /// returns false here, and both topics must be non-null.
        /// </summary>
        public static bool IssueCriticallyModified(Markup issueA, Markup issueB)
        {
            if (issueA == null || issueB == null)
            {
                return false;
            }

            return issueA.Topic.AssignedTo != issueB.Topic.AssignedTo ||
                issueA.Topic.Description != issueB.Topic.Description ||
                issueA.Topic.DueDate != issueB.Topic.DueDate ||
                issueA.Topic.Priority != issueB.Topic.Priority ||
                issueA.Topic.Stage != issueB.Topic.Stage ||
                issueA.Topic.Title != issueB.Topic.Title ||
                issueA.Topic.TopicStatus != issueB.Topic.TopicStatus ||
                issueA.Topic.TopicType != issueB.Topic.TopicType;
        }

        /// <summary>
        /// Copies references rather than contents, so A ends up sharing B's topic and arrays, and
        /// later changes through either markup affect both.
        /// </summary>
        public static void Copy(this Markup markupA, Markup markupB)
        {
            markupA.Comment = markupB.Comment;
            markupA.Header = markupB.Header;
            markupA.Topic = markupB.Topic;
            markupA.Viewpoints = markupB.Viewpoints;
        }
    }
}
