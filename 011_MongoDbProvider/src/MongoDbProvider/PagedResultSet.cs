/*
 * Lets one source row produce several rows by moving row buffers between two item stacks, pending
 * and active. Next reads a source row through FetchNext, which refills pending from every buffer.
 * Advance and Backtrack then shift buffers between the stacks until Advance succeeds or the source
 * runs out. Column metadata is built from the bindings once, in the constructor. ReadValue reads
 * each value through its binding from the current source row; Previous and Absolute always return
 * false.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
  internal sealed class PagedResultSet : ResultSetBase2
  {
    
    private IResultSet source;
    
    private ColumnBinding[] bindings;
    
    private RowBuffer[] buffers;
    
    private bool fetchPending;
    
    private ItemStack<RowBuffer> pending;
    
    private ItemStack<RowBuffer> active;
    
    private int row;
    
    private bool convertToGmt;

    public PagedResultSet(IResultSet a, IDbSession b, ColumnBinding[] c, RowBuffer[] d) : base(b, null) {
      source = a;
      bindings = c;
      buffers = d;
      // Starts true so that the first Next reads a source row before any buffer is advanced.
      fetchPending = true;
      pending = new ItemStack<RowBuffer>();
      active = new ItemStack<RowBuffer>();
      // -1 means before the first row; Next raises it only when it returns true, so the first row
      // is 0.
      row = -1;
      N = BuildColumns();
      S();
      // Read once and passed to every value conversion in ReadValue; it is false when the session
      // lacks the property.
      convertToGmt = b.GetBoolProperty("convertdatetimetogmt", false);
    }

    override public bool Previous() {
      bool a = false;
      return a;
    }

    /// <summary>
    /// Reads a new source row only when the buffers are exhausted; otherwise advances the buffer
    /// stacks, and if they run out, fetches further source rows until one yields a row. The row
    /// counter grows only on success, starting from -1.
    /// </summary>
    override public bool Next() {
      bool a = false;
      bool b = false;
      if (fetchPending) {
        a = FetchNext();
        if (!a) {
          return a;
        }
      }
      b = Advance();
      fetchPending = !b;
      // FetchNext clears fetchPending, so when source.Next returns false the loop exits with b
      // false and Next returns false.
      while (fetchPending) {
        b = FetchNext();
        if (b) {
          b = Advance();
          fetchPending = !b;
        }
      }
      if (b) {
        row++;
      }
      return b;
    }

    override public bool Absolute(int a) {
      bool b = false;
      return b;
    }

    override public void Close() {
      // e comes from the base class; the source is closed only while it is false, and before the
      // base close.
      if (!e) {
        source.Close();
        base.Close();
      }
    }

    override public int GetRow() {
      int a = row;
      return a;
    }

    override public int GetRowsAffected() {
      int a = source.GetRowsAffected();
      return a;
    }

    override public void AddNextPageWatcher(INextPageWatcher a) {
      source.AddNextPageWatcher(a);
    }

    override public Object GetValue(int a) {
      // -99 stands for no explicit type, so ReadValue uses the column's own data type.
      System.Object b = GetValue(a, -99);
      return b;
    }

    override public Object GetValue(int a, int b) {
      Object c = ReadValue(a, b);
      return c;
    }

    private Object ReadValue(int a, int b) {
      // An index outside the bindings returns null instead of throwing.
      if (a < 0 || a >= bindings.Length) {
        return null;
      }
      int type = b;
      if (b == -99) {
        // 16 survives only when N is null; otherwise the column data type replaces it below.
        type = 16;
      }
      int c = 0;
      if (a > -1 && N != null) {
        ColumnInfo d = N[a];
        if (b == -99) {
          type = d.GetDataType();
        }
        // Only types 7, 8 and 15 carry the column scale; every other type converts with scale 0.
        switch (type) {
          case 7:
          case 8:
          case 15:
            c = d.GetScale();
            break;
        }
      }
      ColumnBinding binding = bindings[a];
      // When Xh holds, the binding yields the value directly, and no text conversion or scale is
      // applied.
      if (binding.Xh()) {
        return binding.Wo(source, type);
      }
      String f = binding.hI(source);
      if (type == -99) {
        type = N[a].GetDataType();
      }
      try {
        return K[a].B.Y(f, type, c, convertToGmt);
      } catch (Exception ex) {
        // When x holds for the type, a failed conversion is logged if a logger exists and read as
        // null; otherwise the exception propagates.
        if (x(type)) {
          if (bby != null) {
            ILogger logger = bby.GetLogger();
            if (logger != null) {
              logger.Log(0, "", ExceptionFormatter.k(ex));
            }
          }
          return null;
        }
        throw ex;
      }
    }

    private ColumnInfo[] BuildColumns() {
      ColumnInfo[] a = new ColumnInfo[bindings.Length];
      for (int i = 0; i < a.Length; i++) {
        a[i] = bindings[i].XX();
      }
      return a;
    }

    /// <summary>
    /// Takes buffers from active with T. The first one for which Xy holds goes back to active, and
    /// the method returns true. Each other buffer is reset with hQ(false) and handed to pending.
    /// Returns false when the loop ends because active.a() holds.
    /// </summary>
    private bool Backtrack() {
      while (!active.a()) {
        RowBuffer a = active.T();
        if (a.Xy()) {
          active.S(a);
          return true;
        }
        a.hQ(false);
        pending.S(a);
      }
      return false;
    }

    /// <summary>
    /// Hands buffers from pending to active while Xy holds for them. A buffer that fails is reset
    /// and returned to pending, and Backtrack decides whether to go on.
    /// </summary>
    private bool Advance() {
      if (pending.a()) {
        if (!Backtrack()) {
          return false;
        }
      }
      while (pending.Y() > 0) {
        RowBuffer d = pending.T();
        bool c = d.Xy();
        if (!c) {
          d.hQ(false);
          pending.S(d);
          if (!Backtrack()) {
            return false;
          }
          continue;
        }
        active.S(d);
      }
      return true;
    }

    /// <summary>
    /// Clears both stacks and refills pending from every buffer, last index first, each reset with
    /// hQ(true). This happens even when source.Next returns false.
    /// </summary>
    private bool FetchNext() {
      fetchPending = false;
      bool a = source.Next();
      pending.L();
      active.L();
      int b = buffers.Length - 1;
      while (b >= 0) {
        buffers[b].hQ(true);
        pending.S(buffers[b]);
        b--;
      }
      return a;
    }
  }
}
