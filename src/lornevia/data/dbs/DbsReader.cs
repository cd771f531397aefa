/*
 * Streams database rows into a DataTransformer by chaining asynchronous select and retrieve
 * commands across four hierarchy levels, with stage index 3 as the root and 0 as the leaf. Each
 * read call builds a Worker, registers it in jobs and returns it as the AsyncResult. The worker
 * removes itself from jobs once it completes. A worker first ascends from its start level,
 * fetching one parent record per level up to level 3. It then descends, selecting and retrieving
 * children level by level, and at level 0 hands all four stages to its Transferor. Four listener
 * objects drive this by calling each other on completion, and they share the worker's stage array
 * and current index.
 */
using System;
using lornevia.data;
using lornevia.data.dbs;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit.database;
using lornevia.util;

namespace lornevia.data.dbs{

/** 
 *  Async data transfer from database to data model
 */
public class DbsReader: DbsTransfer {

/// <summary>
/// Both constructors turn expand mode on, so non-empty child tables are transferred unless a caller
/// later calls expand(false).
/// </summary>
public DbsReader(DatabaseConnection connection):this( connection, null) {
expand(true);
}

public DbsReader(DatabaseConnection connection,DcmSchema schema):base( connection,schema) {
expand(true);
}

/** 
 *  Set override mode.
 *
 *  @param  override    Override mode.
 */
public virtual void @override(System.Boolean @override) {
base.@override=@override;
}

/** 
 *  Get override mode.
 *
 *  @return  boolean  true if override.
 */
public virtual System.Boolean @override() {
return base.@override;
}

/** 
 *  Set expand mode. Defaults to true.
 *  
 *  @param  expand      If true, all non empty child tables are transfered.
 */
public virtual void expand(System.Boolean expand) {
base.expand=expand;
}

/** 
 *  Get expand mode.
 *
 *  @return  boolean  true if expand.
 */
public virtual System.Boolean expand() {
return base.expand;
}

/** 
 *  Stream records into data model.
 *
 *  @param  sink    Receiver of the transferred data.
 *  @param  table   Table with no relationship criteria.
 *  @param  query   SQL WHERE expression to select table rows.
 *  @return AsyncResult of the transfer.
 */
public virtual AsyncResult read(DataTransformer sink,Schema.Table table,System.String query) {
// The worker's constructor already issues the first command. Adding it to jobs keeps it listed
// until Worker.complete removes it.
Worker worker=new Worker(this,sink,table,query);
jobs.add(worker);
return worker;
}

/** 
 *  Stream records into data model.
 *
 *  @param  sink        Receiver of the transferred data.
 *  @param  record      Record from which field values are derived.
 *  @return AsyncResult of the transfer.
 */
public virtual AsyncResult read(DataTransformer sink,Record record) {
// Starts from this single record, so no rows iterator exists at the start level and the worker
// ends after that record's subtree.
Worker worker=new Worker(this,sink,record);
jobs.add(worker);
return worker;
}

/// <summary>
/// Holds one level's state: the pending select, the retrieve of the current record and the iterator
/// over the remaining rows. data() yields the retrieved column map, or an empty map while none has
/// arrived.
/// </summary>
private class StageRelay: DbsTransfer.Stage {
public SelectCommand.Result selector;
public RetrieveCommand.Result retriever;
public java.util.Iterator records;
private System.Boolean verboseMode;
public virtual java.util.Map data() {
return (retriever.state() is java.util.Map) ? (java.util.Map)retriever.state() : Command.EMPTY_MAP;
}
public virtual Schema.Table table() {
return retriever.table;
}
public virtual System.Boolean verbose() {
return verboseMode;
}
public virtual void verbose(System.Boolean value) {
verboseMode=value;
}
public StageRelay() {
verboseMode=true;
}
}

public class Worker: AbstractAsyncResult {
public readonly DbsReader outer;
public DataTransformer sink;
/// <summary>
/// Indexed by level. Entries above basis hold the ancestors of the record currently being
/// transferred.
/// </summary>
private StageRelay[] stage;
private StringAttribute modality;
private System.Object result;
private System.Boolean verbose;
/// <summary>
/// current is the level the running command works on. basis is the start level, where ascent begins
/// and where iteration finally ends.
/// </summary>
private System.Int32 current;
private System.Int32 basis;
/// <summary>
/// Gets one SopReference per reported transfer and becomes the worker's result.
/// </summary>
private java.util.ArrayList soprefs;
private AsyncResult.Listener ascendSelector;
private AsyncResult.Listener ascendRetriever;
private AsyncResult.Listener descendSelector;
private AsyncResult.Listener descendRetriever;
private readonly Transferor transferor;
private Worker(DbsReader outer,DataTransformer sink,Schema.Table table) {
stage=new StageRelay[4];
soprefs=new java.util.ArrayList();
ascendSelector=new Worker.AscendSelectorListener(this);
ascendRetriever=new Worker.AscendRetrieverListener(this);
descendSelector=new Worker.DescendSelectorListener(this);
descendRetriever=new Worker.DescendRetrieverListener(this);
transferor=new Worker.WorkerTransferor(this);

{
this.outer=outer;
this.sink=sink;
// Verbose transfer is requested unless the sink is itself a DataSource.
verbose=(!(sink is DataSource));
DataSetDefinition dsd=outer.m_dbsSchema.definition(table);
if (dsd == null)
throw new java.lang.IllegalArgumentException("unknow IOD mapping for "+table.name);
for (int i=0; i < 4; i++)
stage[i]=new StageRelay();
// Ascent and descent both pivot on this start level taken from iod2level.
basis=current=level(dsd);
}
}
public Worker(DbsReader outer,DataTransformer sink,Schema.Table table,System.String query):this( outer, sink, table) {
stage[current].selector=new SelectCommand(table).select(query);
stage[current].selector.notify(ascendSelector);
}
public Worker(DbsReader outer,DataTransformer sink,Record record):this( outer,sink,record.table()) {
// Retrieves the given record directly, skipping the select that the query constructor needs.
stage[current].retriever=new RetrieveCommand(record.table()).add(outer.m_columns.hive(record.table())).retrieve(record);
stage[current].retriever.notify(ascendRetriever);
}
private System.Int32 level(DataSetDefinition dsd) {
return ((java.lang.Integer)DbsReader.iod2level.get(dsd)).intValue();
}
private Schema.Table parent(Schema.Table table) {
lornevia.data.model.DataSetDefinition dsd=outer.table2iod(table);
// Null when the table has no data set definition.
return (dsd == null) ? null : outer.iod2table(dsd.getParent());
}
private Schema.Table child(Schema.Table table,java.util.Map attributes) {
lornevia.data.model.DataSetDefinition dsd=outer.table2iod(table);
lornevia.data.model.ModalityDefinition mdn;
lornevia.data.model.DataSetDefinition iod;
lornevia.toolkit.database.Schema.Table __ret;
if (dsd == null)
__ret=null;
else if (dsd == DbsReader.dsdSeries)
{
// For series rows the child table depends on the row's modality. If the terminal definition is the
// frame one, its parent's origin is used instead, so the descent stops one level above the frame
// table.
modality=(StringAttribute)attributes.get(DbsReader.dadModality);
mdn=outer.m_dcmSchema.getModalityDefintion("\\"+modality.toDcmString());
iod=mdn.getTerminal().getOrigin();
if (iod == DbsReader.dsdFrame)
iod=iod.getParent().getOrigin();
__ret=outer.iod2table(iod);
}
else
__ret=outer.iod2table((DataSetDefinition)DbsReader.iod2child.get(dsd));
return __ret;
}
public virtual void complete(System.Object state) {
// Only the first call takes effect, so later results are dropped. state() exposes the stored value
// only after completion.
if (isCompleted())
return;
result=state;
outer.jobs.remove(this);
complete();
}
public override System.Object state() {
return (isCompleted()) ? result : null;
}
public override System.Object identity() {
return outer;
}

public class AscendSelectorListener: AsyncResult.Listener {
private DbsReader.Worker worker;
public virtual void completed(AsyncResult r) {
System.Object state=r.state();
if (state is java.util.Iterator)
{
worker.stage[worker.current].records=(java.util.Iterator)state;
// Only the first row feeds the ascent. The remaining rows stay in records and are consumed at the
// start level during the descent.
if (worker.stage[worker.current].records.hasNext())
{
Record record=(Record)worker.stage[worker.current].records.next();
worker.stage[worker.current].verbose(true);
worker.stage[worker.current].retriever=new RetrieveCommand(record.table()).add(worker.outer.m_columns.hive(record.table())).retrieve(record);
worker.stage[worker.current].retriever.notify(worker.ascendRetriever);
}
else
worker.complete(new java.lang.IllegalStateException("no records found for "+((SelectCommand.Result)r).table.name));
}
else
worker.complete(state);
}
public AscendSelectorListener(DbsReader.Worker worker) {
this.worker=worker;
}
}

public class AscendRetrieverListener: AsyncResult.Listener {
private DbsReader.Worker worker;
public virtual void completed(AsyncResult r) {
System.Object state=r.state();
if (state is java.util.Map)
{
// Steps one level up. Example with basis 1: retrieve level 1, select and retrieve level 2, then
// level 3, and on reaching 4 reset to 1 and begin the descent with the already retrieved basis
// record.
if ((worker.current=worker.current+1) == 4)
{
worker.current=worker.basis;
worker.descendRetriever.completed(worker.stage[worker.current].retriever);
}
else
{
RetrieveCommand.Result retrieve=(RetrieveCommand.Result)r;
Schema.Table parent=worker.parent(retrieve.table);
Schema.Relation relation=retrieve.table.relation(parent);
// The foreign key value from the retrieved map selects the parent row for the new level.
DataAttribute p_key=(DataAttribute)((java.util.Map)state).get(relation.foreign.definition);
worker.stage[worker.current].selector=new SelectCommand(retrieve.table).selectParent(p_key,parent);
worker.stage[worker.current].selector.notify(worker.ascendSelector);
}
}
else
worker.complete(state);
}
public AscendRetrieverListener(DbsReader.Worker worker) {
this.worker=worker;
}
}

public class DescendSelectorListener: AsyncResult.Listener {
private DbsReader.Worker worker;
public virtual void completed(AsyncResult result) {
// A null result means there is no new select, so iteration continues on the iterator already
// stored for this level.
if (result != null)
{
System.Object state=result.state();
if (state is java.util.Iterator)
worker.stage[worker.current].records=(java.util.Iterator)state;
else {
worker.complete(state);
return ;
}
}
// records is null at the start level when the worker began from a single record, which ends the
// run after that record.
if (worker.stage[worker.current].records != null && worker.stage[worker.current].records.hasNext())
{
Record record=(Record)worker.stage[worker.current].records.next();
worker.stage[worker.current].verbose(true);
worker.stage[worker.current].retriever=new RetrieveCommand(record.table()).add(worker.outer.m_columns.hive(record.table())).retrieve(record);
worker.stage[worker.current].retriever.notify(worker.descendRetriever);
}
else {
// This level is exhausted, so it is cleared and the worker moves up one level to continue with the
// parent level's next row. At basis the whole run is finished.
if (worker.current < worker.basis)
{
worker.stage[worker.current].selector=null;
worker.stage[worker.current].records=null;
worker.current=worker.current+1;
worker.descendSelector.completed(null);
}
else
worker.complete(java.util.Collections.unmodifiableList(worker.soprefs));
}
}
public DescendSelectorListener(DbsReader.Worker worker) {
this.worker=worker;
}
}

public class DescendRetrieverListener: AsyncResult.Listener {
private DbsReader.Worker worker;
public virtual void completed(AsyncResult result) {
RetrieveCommand.Result retrieve=(RetrieveCommand.Result)result;
System.Object state=result.state();
if (state is java.util.Map)
{
java.util.Map map=(java.util.Map)state;
// A new start-level row may belong to a different parent than the one cached one stage up. The
// worker ascends again when no parent is cached yet or when this row's foreign key differs from
// the cached primary key. Rows sharing a key reuse the cached ancestors.
if (worker.current == worker.basis && worker.current < 3)
{
RetrieveCommand.Result next=worker.stage[worker.current+1].retriever;
bool isRetrieve=true;
if (next != null)
{
Schema.Relation relation=retrieve.table.relation(worker.parent(retrieve.table));
lornevia.data.model.IntAttribute fi=(IntAttribute)map.get(relation.foreign.definition);
lornevia.data.model.IntAttribute pi=(IntAttribute)((java.util.Map)next.state()).get(relation.primary.definition);
isRetrieve=(!(fi.get(0) == pi.get(0)));
}
if (isRetrieve == true)
{
worker.ascendRetriever.completed(retrieve);
return ;
}
}
// Above the leaf, the worker steps down one level and selects this record's children in the table
// that child() picks.
if (worker.current > 0)
{
worker.current=worker.current-1;
Schema.Table child=worker.child(retrieve.table,map);
Schema.Relation relation=child.relation(retrieve.table);
DataAttribute foreign=(DataAttribute)map.get(relation.primary.definition);
worker.stage[worker.current].selector=new SelectCommand(retrieve.table).selectChildren(foreign,child);
worker.stage[worker.current].selector.notify(worker.descendSelector);
}
else {
// At the leaf, all four stages are transferred as one path. The leaf retriever is then cleared and
// the next leaf row is pulled.
worker.transferor.transfer(worker.stage,worker.verbose);
worker.stage[worker.current].retriever=null;
worker.descendSelector.completed(null);
}
}
else
worker.complete(state);
}
public DescendRetrieverListener(DbsReader.Worker worker) {
this.worker=worker;
}
}

public class WorkerTransferor: Transferor {
private DbsReader.Worker worker;
public WorkerTransferor(DbsReader.Worker worker) {
this.worker=worker;
}
public override DcmSchema dcmSchema() {
return worker.outer.m_dcmSchema;
}
public override Schema dbsSchema() {
return worker.outer.m_dbsSchema;
}
public override DataTransformer sink() {
return worker.sink;
}
public override DbsTransfer.ColumnSet columns() {
return worker.outer.m_columns;
}
public override System.Boolean skip(DataAttribute att) {
return true;
}
public override System.Boolean @override() {
return ((DbsTransfer)worker.outer).@override;
}
public override System.Boolean expand() {
return ((DbsTransfer)worker.outer).expand;
}
/// <summary>
/// An error reported by the transferor ends the whole worker with the exception as its result.
/// </summary>
public override void complete(java.lang.Exception e) {
worker.complete(e);
}
public override void complete(System.String sopins,System.Int32 frame) {
worker.soprefs.add(new SopReference(sopins,frame));
}
}}}}
