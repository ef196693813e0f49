/*
 * Models comparisons of one owning key against values and simplifies AND/OR combinations of them
 * before rendering SQL condition text. A Criterion pairs a held key, used as the right-hand
 * operand, with a comparison type and a PlanMode. A CriterionSet is an AND of criteria, and a
 * CriterionGroup is an OR of sets whose left operand is the group's Owner. Conjoin, Disjoin and
 * Simplify filter sets by PlanMode; under PlanMode.valTrue they also call Combine, which sorts the
 * flagged criteria and folds them pairwise through the box table of SplitStrategy instances to
 * tighten bounds or detect contradictions. ToWhereClause turns the remaining sets into nested
 * SqlCondition nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Holds the right-hand key of one comparison, read back through GetTable. The comparison type
  /// picks the row or column in box, and the mode decides whether FilterBy keeps the criterion.
  /// </summary>
  internal class Criterion : ValueHolder<TableAliasKey>, IComparable<Criterion> {
    public sealed class CriterionComparer : IComparer<Criterion> {
      /// <summary>
      /// Orders first by the held key's inner value through iX, then by comparison rank, so that on
      /// equal values SMALLER (rank 0) sorts before BIGGER (rank 4). Identical references
      /// short-circuit to 0.
      /// </summary>
      public int Compare(Criterion a, Criterion b) {
        if (a == b) return 0;
        var v1 = a.GetTable().GetValue();
        var v2 = b.GetTable().GetValue();
        var cv = v1.iX(v2);
        if (cv != 0) return v1.iX(v2);
        return a.GetComparisonRank() - b.GetComparisonRank();
      }
    }
    /// <summary>
    /// Shared comparer used by CriterionSet.Normalize to sort criteria before Combine folds them.
    /// </summary>
    public static CriterionComparer Comparer = new Criterion.CriterionComparer();

    protected abstract class SplitStrategy {
      protected abstract Criterion[] Select(Criterion arg1, Criterion arg2);
      
      /// <summary>
      /// Intersects two criteria on the same owner. The result holds one survivor, both criteria, a
      /// newly built EQUAL criterion, or nothing; an empty array means the two conditions cannot
      /// both hold.
      /// </summary>
      public static Criterion[] Split(Criterion a, Criterion b, int c) {
        // int.MinValue means no data type is known, so no merging is attempted and both criteria
        // are kept unchanged.
        if (c == int.MinValue) return new[] { a, b };
        // Both held keys are given the data type before their values are compared, which mutates
        // the caller's criteria as a side effect.
        a.GetTable().SetDataType(c); b.GetTable().SetDataType(c);
        // The row is a's rank and the column is b's rank. Example: a is "< 5" and b is "< 3", so
        // box[0][0] is KeepMinDerived, which keeps "< 3". If a is "< 5" and b is "== 5", box[0][2]
        // is KeepIfLessReversed, which returns empty because 5 < 5 fails.
        return box[a.GetComparisonRank()][b.GetComparisonRank()].Select(a, b);
      }
    }
    protected class KeepBoth : SplitStrategy {
      public static SplitStrategy Instance = new KeepBoth();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        return new[] { a, b };
      }
    }
    
    protected sealed class KeepIfEqual : SplitStrategy {
      public static SplitStrategy Instance = new KeepIfEqual();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        // Returns nothing when the two EQUAL values differ. Otherwise the pair collapses to one
        // criterion.
        if (a.GetTable().CompareTo(b.GetTable()) != 0) return new Criterion[0];
        // a == b, remove duplication
        return new[] { a };
      }
    }

    protected class KeepMax : KeepBoth {
      public static SplitStrategy Instance19 = new KeepMax();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        // On a tie this keeps a, which differs from KeepLarger, where a tie keeps b.
        int i = a.GetTable().CompareTo(b.GetTable());
        return new[] { i >= 0 ? a : b };
      }
    }

    protected class KeepMin : KeepBoth {
      public static SplitStrategy Instance11 = new KeepMin();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        // On a tie this keeps a, which differs from KeepStrictlySmaller, where a tie keeps b.
        int i = a.GetTable().CompareTo(b.GetTable());
        return new[] { i <= 0 ? a : b };
      }
    }

    /// <summary>
    /// Adds no override, so it behaves exactly like KeepMax. Only the table slot it fills differs.
    /// </summary>
    protected sealed class KeepMaxDerived : KeepMax {
      public static SplitStrategy Instance23 = new KeepMaxDerived();
    }

    protected sealed class KeepMinDerived : KeepMin {
      public static SplitStrategy Instance15 = new KeepMinDerived();
    }

    protected class KeepIfGreaterOrEqual : KeepBoth {
      public static SplitStrategy Instance18 = new KeepIfGreaterOrEqual();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        // Keeps a only when a's value is at least b's; otherwise the pair is contradictory.
        return a.GetTable().CompareTo(b.GetTable()) < 0 ? new Criterion[0] : new[] { a };
      }
    }

    protected class KeepIfNotGreater : KeepBoth {
      public static SplitStrategy Instance7 = new KeepIfNotGreater();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        return a.GetTable().CompareTo(b.GetTable()) > 0 ? new Criterion[0] : new[] { a };
      }
    }

    protected class KeepIfGreater : KeepBoth {
      public static SplitStrategy Instance10 = new KeepIfGreater();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        return a.GetTable().CompareTo(b.GetTable()) <= 0 ? new Criterion[0] : new[] { a };
      }
    }

    protected class KeepIfLess : KeepBoth {
      public static SplitStrategy Instance8 = new KeepIfLess();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        return a.GetTable().CompareTo(b.GetTable()) >= 0 ? new Criterion[0] : new[] { a };
      }
    }

    protected sealed class KeepIfGreaterOrEqualReversed : KeepIfGreaterOrEqual {
      /// <summary>
      /// Each Reversed variant swaps the arguments, so that one rule can serve both the (row,
      /// column) cell and its mirrored cell of box.
      /// </summary>
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance22 = new KeepIfGreaterOrEqualReversed();
    }

    protected class KeepEqualOrBoth : KeepBoth {
      public static SplitStrategy Instance4 = new KeepEqualOrBoth();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        int i = a.GetTable().CompareTo(b.GetTable());
        // Used for ">= v1" meeting "<= v2". Equal values narrow the pair to a new "== v" criterion
        // with mode valTrue. A lower bound above the upper bound is empty, and otherwise both
        // bounds are kept.
        if (i == 0) return new[] { new Criterion(a.GetTable(), EvdeFen.Sql.ComparisonType.EQUAL, PlanMode.valTrue) };
        return i > 0 ? new Criterion[0] : new[] { a, b };
      }
    }

    protected class KeepLarger : KeepBoth {
      public static SplitStrategy Instance6 = new KeepLarger();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        int i = a.GetTable().CompareTo(b.GetTable()); 
        // On a tie this returns b.
        return i <= 0 ? new[] { b } : new[] { a };
      }
    }

    protected class KeepBothIfLess : KeepBoth {
      public static SplitStrategy Instance = new KeepBothIfLess();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        return a.GetTable().CompareTo(b.GetTable()) >= 0 ? new Criterion[0] : new[] { a, b };
      }
    }

    protected sealed class KeepIfNotGreaterReversed : KeepIfNotGreater {
      protected override Criterion[] Select(Criterion a, Criterion b) {return base.Select(b, a); }
      public static SplitStrategy Instance21 = new KeepIfNotGreaterReversed();
    }

    protected sealed class KeepEqualOrBothReversed : KeepEqualOrBoth {
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance5 = new KeepEqualOrBothReversed();
    }

    protected class KeepBothIfGreater : KeepBoth {
      public static SplitStrategy Instance13 = new KeepBothIfGreater();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        return a.GetTable().CompareTo(b.GetTable()) <= 0 ? new Criterion[0] : new[] { a, b };
      }
    }

    protected class KeepStrictlySmaller : KeepBoth {
      public static SplitStrategy Instance17 = new KeepStrictlySmaller();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        var i = a.GetTable().CompareTo(b.GetTable());
        // Keeps the strictly smaller value and returns b on a tie. For "< 5" against "<= 5", this
        // keeps "< 5".
        return new[] { i < 0 ? a : b };
      }
    }

    protected sealed class KeepIfGreaterReversed : KeepIfGreater {
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance20 = new KeepIfGreaterReversed();
    }

    protected sealed class KeepLargerReversed : KeepLarger {
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance16 = new KeepLargerReversed();
    }

    protected sealed class KeepBothIfGreaterReversed : KeepBothIfGreater {
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance14 = new KeepBothIfGreaterReversed();
    }

    protected class KeepBothUnlessGreaterOrEqual : KeepBoth {
      public static SplitStrategy Instance2 = new KeepBothUnlessGreaterOrEqual();
      protected override Criterion[] Select(Criterion a, Criterion b) {
        // Has the same outcome as KeepBothIfLess: both criteria are kept only when a's value is
        // below b's.
        return a.GetTable().CompareTo(b.GetTable()) >= 0 ? new Criterion[0] : new[] { a, b };
      }
    }
    protected sealed class KeepIfLessReversed : KeepIfLess {
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance9 = new KeepIfLessReversed();
    }
    protected sealed class KeepBothIfLessReversed : KeepBothIfLess {
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance12 = new KeepBothIfLessReversed();
    }
    protected sealed class KeepStrictlySmallerReversed : KeepStrictlySmaller {
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance24 = new KeepStrictlySmallerReversed();
    }
    protected sealed class KeepBothUnlessGreaterOrEqualReversed : KeepBothUnlessGreaterOrEqual {
      protected override Criterion[] Select(Criterion a, Criterion b) { return base.Select(b, a); }
      public static SplitStrategy Instance3 = new KeepBothUnlessGreaterOrEqualReversed();
    }

    private EvdeFen.Sql.ComparisonType comparisonType;

    private PlanMode mode;

    public Criterion(TableAliasKey b, EvdeFen.Sql.ComparisonType c, PlanMode d) : base(b) {
      comparisonType = c; mode = d;
    }

    public EvdeFen.Sql.ComparisonType GetComparisonType() { return comparisonType; }

    /// <summary>
    /// True when this criterion's mode ranks at or above the requested mode, so a higher mode
    /// passes more filters.
    /// </summary>
    public bool Subsumes(PlanMode a) { return mode.CompareTo(a) >= 0; }

    public int CompareTo(Criterion a) {
      // Both steps compare the argument against this instance, so the order is descending by
      // comparison type and then by value. This is the opposite of CriterionComparer.
      var cv = a.comparisonType - comparisonType;
      var v = cv == 0 ? a.GetValue().CompareTo(GetValue()) : cv;
      return v;
    }

    public TableAliasKey GetTable() { return GetValue(); }

    public Criterion[] SplitBy(Criterion a, int b) { return SplitStrategy.Split(this, a, b); }

    /// <summary>
    /// Builds the right-hand SQL operand. It returns null when OH() is false, which makes
    /// ToWhereClause give up. Without a base expression, the inner value must be a ColumnDescriptor
    /// for the casts to succeed.
    /// </summary>
    public EvdeFen.Sql.SqlExpression ToSqlExpression() {
      var e0 = GetTable().GetValue();
      if (!e0.OH()) return null;
      var e = e0.GetBaseExpression();
      if (e != null) return e;
      return ((ColumnDescriptor)e0).OB() ? new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance()) :
        new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(((ColumnDescriptor)e0).Oi(), ((ColumnDescriptor)e0).Ow(), null));
    }
    /// <summary>
    /// The rank indexes box. Any comparison type outside the five range operators maps to 5, whose
    /// row and column always keep both criteria.
    /// </summary>
    public int GetComparisonRank() {
      switch (comparisonType) {
        case EvdeFen.Sql.ComparisonType.SMALLER: return 0;
        case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL: return 1;
        case EvdeFen.Sql.ComparisonType.EQUAL: return 2;
        case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL: return 3;
        case EvdeFen.Sql.ComparisonType.BIGGER: return 4;
      }
      return 5;
    }

    // a < b, a <= b, a == b, a >= b, a > b, other
    private static SplitStrategy[][]box = {
      new SplitStrategy[]{
        Criterion.KeepMinDerived.Instance15,
        Criterion.KeepStrictlySmallerReversed.Instance24,
        Criterion.KeepIfLessReversed.Instance9,
        Criterion.KeepBothIfLessReversed.Instance12,
        Criterion.KeepBothUnlessGreaterOrEqualReversed.Instance3,
        Criterion.KeepBoth.Instance
      },
      new SplitStrategy[]{
        Criterion.KeepStrictlySmaller.Instance17,
        Criterion.KeepMin.Instance11,
        Criterion.KeepIfNotGreaterReversed.Instance21,
        Criterion.KeepEqualOrBothReversed.Instance5,
        Criterion.KeepBothIfGreater.Instance13,
        Criterion.KeepBoth.Instance
      },
      new SplitStrategy[]{
        Criterion.KeepIfLess.Instance8,
        Criterion.KeepIfNotGreater.Instance7,
        Criterion.KeepIfEqual.Instance,
        Criterion.KeepIfGreaterOrEqual.Instance18,
        Criterion.KeepIfGreater.Instance10,
        Criterion.KeepBoth.Instance
      },
      new SplitStrategy[] {
        Criterion.KeepBothIfLess.Instance,
        Criterion.KeepEqualOrBoth.Instance4,
        Criterion.KeepIfGreaterOrEqualReversed.Instance22,
        Criterion.KeepMax.Instance19,
        Criterion.KeepLarger.Instance6,
        Criterion.KeepBoth.Instance
      },
      new SplitStrategy[] {
        Criterion.KeepBothUnlessGreaterOrEqual.Instance2,
        Criterion.KeepBothIfGreaterReversed.Instance14,
        Criterion.KeepIfGreaterReversed.Instance20,
        Criterion.KeepLargerReversed.Instance16,
        Criterion.KeepMaxDerived.Instance23,
        Criterion.KeepBoth.Instance
      },
      new SplitStrategy[]{
        Criterion.KeepBoth.Instance, Criterion.KeepBoth.Instance, Criterion.KeepBoth.Instance, Criterion.KeepBoth.Instance, Criterion.KeepBoth.Instance, Criterion.KeepBoth.Instance
      }
    };
  }

  /// <summary>
  /// An AND of criteria sharing the owner held by the enclosing CriterionGroup.
  /// </summary>
  internal class CriterionSet : RecordList<Criterion> {
    /// <summary>
    /// Returns null rather than an empty set when no criterion passes, including when this set is
    /// empty. Callers treat null as "nothing survived".
    /// </summary>
    public CriterionSet FilterBy(PlanMode a) {
      CriterionSet i = null;
      foreach (var x in this) {
        if (!x.Subsumes(a)) continue;
        if (i == null) i = new CriterionSet();
        i.Add(x);
      }
      return i;
    }

    /// <summary>
    /// Rebuilds the list in the comparer's order so that Combine folds from the smallest value
    /// upward.
    /// </summary>
    private void Normalize() {
      if (CountItems() < 2) return;
      var i = new OrderedStore<Criterion, Criterion>(Criterion.Comparer);
      foreach (var x in this) i.BN(x, x);
      Clear();
      foreach (Criterion x in i.Values) Add(x);
    }

    /// <summary>
    /// Merges the flagged criteria pairwise and returns a new set, except where noted. The
    /// unflagged criteria are carried over untouched. An empty result means the conjunction is
    /// contradictory. When a is given a type through intv, that type is the one passed to SplitBy.
    /// </summary>
    public CriterionSet Combine(TableAliasKey a, ColumnResolver intv) {
      CriterionSet neq = null; CriterionSet eq = null;
      if (intv != null) a.TryResolveType(intv);
      foreach (var x in this) // grouping
        if (x.GetTable().IsFlagged()) (eq == null ? eq = new CriterionSet() : eq).Add(x);
        else (neq == null ? neq = new CriterionSet() : neq).Add(x);

      // With fewer than two flagged criteria there is nothing to pair, and the same instance is
      // returned.
      if (eq == null || eq.CountItems() < 2) return this; // cannot perform removal 

      if (neq == null) neq = new CriterionSet(); // make sure one at least
      eq.Normalize(); // sorted, remove unnecessary
      // The count is checked again because Normalize may leave fewer entries than were inserted.
      if (eq.CountItems() < 2) {
        foreach (var x in eq) neq.Add(x);
        return neq;
      }

      var ht = new HashSet<Criterion>();
      var head = eq.GetAt(0);
      // Example with values 1, 5 and 7 in sorted order: head ">= 1" meets "<= 5", and both are
      // kept, so head becomes "<= 5". Then "<= 7" meets "<= 5", and KeepMin keeps "<= 5". The
      // result is {">= 1", "<= 5"}.
      for (var i = 1; i < eq.CountItems(); ++i) {
        var n = eq.GetAt(i);
        Criterion[] r = n.SplitBy(head, a.GetDataType());
        if (r == null) return null;
        // A contradiction anywhere makes the whole set empty, discarding even the unflagged
        // criteria.
        if (r.Length == 0) { neq.Clear(); return neq; }
        // The HashSet gathers every survivor once. A single survivor becomes the next head,
        // against which the following criterion is merged.
        foreach (Criterion c in r) { head = c;  ht.Add(c); } // replace new head if exists
        // When both criteria were kept, the current criterion becomes the head, because it is the
        // later one in sort order.
        if (r.Length > 1) head = n;
      }
      foreach (Criterion x in ht) neq.Add(x);
      return neq;
    }
  }

  /// <summary>
  /// An OR of CriterionSets, all comparing against Owner.
  /// </summary>
  internal class CriterionGroup : RecordList<CriterionSet> {
    public TableAliasKey Owner;

    private CriterionGroup(TableAliasKey a) : base() { Owner = a; }
    public CriterionGroup(TableAliasKey a, CriterionSet b) { Owner = a; Add(b); }

    public TableAliasKey ToArray() { return Owner; }

    /// <summary>
    /// True only for a range comparison whose held key equals the owner itself.
    /// </summary>
    private bool IsOwnerComparison(Criterion a) {
      if (!Owner.Equals(a.GetTable())) return false;
      switch (a.GetComparisonType()) {
        case EvdeFen.Sql.ComparisonType.EQUAL:
        case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL:
        case EvdeFen.Sql.ComparisonType.BIGGER:
        case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL:
        case EvdeFen.Sql.ComparisonType.SMALLER:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Filters each set by mode and, under valTrue, combines it. One set with no surviving criteria
    /// makes the whole result null. Sets that combine to empty are dropped, so the group may end up
    /// with zero sets, which IsEmpty reports.
    /// </summary>
    private CriterionGroup Simplify(PlanMode a, ColumnResolver c) {
      CriterionGroup i = null;
      foreach (var z in this) {
        var x = z.FilterBy(a);
        if (x == null) return null;
        if (x != null) {
          if (a == PlanMode.valTrue) x = x.Combine(ToArray(), c);
          if (x != null) {
            if(i == null) i = new CriterionGroup(ToArray());
            if (x.CountItems() > 0) i.Add(x);
          }
        }
        // Discards a group that was created but never received a non-empty set.
        if (x == null && i != null && i.CountItems() == 0) i = null;
      }
      return i;
    }

    /// <summary>
    /// OR-ing two groups concatenates their filtered sets under this group's owner, and null if any
    /// set filters to nothing. Unlike Simplify, this path does not combine the sets.
    /// </summary>
    public CriterionGroup Disjoin(CriterionGroup a, PlanMode b, ColumnResolver c) {
      if (a == null) return Simplify(b, c);
      CriterionGroup i = null;
      foreach (var z in this) { var y = z.FilterBy(b); if (y == null) return null; if (i == null) i = new CriterionGroup(ToArray(), y); else i.Add(y); }
      foreach (var z in a) { var y = z.FilterBy(b); if (y == null) return null; if (i == null) i = new CriterionGroup(ToArray(), y); else i.Add(y); }
      // Both groups together must contribute at least one set.
      Assertions.AssertWithMessage(i != null, "wrong disjunction");
      return i;
    }

    /// <summary>
    /// Distributes AND over OR. Every set of this group is paired with every set of a, and each
    /// pair is merged into one set. Example: two sets here and three in a give up to six sets. A
    /// pair in which both sides filter to nothing is skipped rather than failing the whole result.
    /// </summary>
    public CriterionGroup Conjoin(CriterionGroup a, PlanMode f, ColumnResolver p) {
      if (a == null) return Simplify(f, p);
      CriterionGroup i = null;
      foreach (var x in this)
        foreach (var y in a) {
          var u = x.FilterBy(f);
          var v = y.FilterBy(f);
          CriterionSet j = null;
          if (u == null) j = v;
          else if (v == null) j = u;
          else { j = u; foreach (var z in v) j.Add(z); }
        
          // u comes fresh from FilterBy, so adding v's criteria to it does not alter either source
          // group.
          if (j != null) {
            if (f == PlanMode.valTrue) j = j.Combine(ToArray(), p);
            if (j != null) {
              if (i == null) i = new CriterionGroup(ToArray());
              if (j.CountItems() > 0) i.Add(j);
            }
          }
          // A group created for earlier pairs that yielded only empty sets is dropped back to null
          // when a later pair yields nothing.
          if (j == null && i != null && i.CountItems() == 0) i = null; // need reset
        }

      return i;
    }

    public bool HasSameOwner(CriterionGroup a) {
      return Owner.CompareTo(a.Owner) == 0;
    }

    /// <summary>
    /// Strips the comparisons made directly against the owner key and then filters by mode. Null
    /// results when any set is left with nothing, either after stripping or after filtering.
    /// </summary>
    public CriterionGroup RetainMatching(PlanMode a) {
      CriterionGroup ret = null;
      foreach (var x in this) {
        CriterionSet xx = null;
        foreach (var y in x) {
          if (IsOwnerComparison(y)) continue;
          if (xx == null) xx = new CriterionSet();
          xx.Add(y);
        }
        if (xx == null) return null;
        var z = xx.FilterBy(a);
        if (z == null) return null;
        if (ret == null) ret = new CriterionGroup(ToArray(), z); else ret.Add(z);
      }
      return ret;
    }

    /// <summary>
    /// Emits each set as an AND chain of "owner op value" criteria and joins the chains with OR,
    /// nested to the left. Example: sets {&gt; 1, &lt; 5} and {== 9} give ((x &gt; 1 AND x &lt; 5)
    /// OR x == 9). Any criterion without an expression yields null.
    /// </summary>
    public string ToWhereClause() {
      var ee = ToArray().GetValue().GetBaseExpression();
      EvdeFen.Sql.SqlConditionNode c = null, n = null, ret = null;
      foreach (var x in this) {
        n = null;
        foreach (var y in x) {
          var e = y.ToSqlExpression();
          if (e == null) return null;
          c = new EvdeFen.Sql.SqlCriteria(ee, y.GetComparisonType(), e);
          if (n == null) n = c;
          else { c = new EvdeFen.Sql.SqlCondition(n, EvdeFen.Sql.SqlLogicalOperator.And, c); n = c; }
        }
        // c is still null only when the first set had no criteria, and building stops there.
        if (c == null) break;
        if (ret == null) ret = c;
        else { c = new EvdeFen.Sql.SqlCondition(ret, EvdeFen.Sql.SqlLogicalOperator.Or, c); ret = c; }
      }
      // After the final OR, c and ret hold the same node, and a group with no sets yields null.
      return c == null ? null : EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(c);
    }

    /// <summary>
    /// True when there are no sets, or when every set has no criteria.
    /// </summary>
    public bool IsEmpty() {
      foreach (var x in this) if (x.CountItems() > 0) return false;
      return true;
    }
  }
}
