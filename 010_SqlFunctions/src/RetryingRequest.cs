/*
 * Runs a page request and retries it when a FilterCondition2 is thrown directly or found inside a
 * LogException's inner chain. SetLogger loads the wait time and retry limit from the connection;
 * until it is called, maxRetries is 1 and waitTime is 0. Execute takes the request from the holder
 * and dispatches it to a text source or a named operation. On a retryable error it sleeps, records
 * the attempt and tries again. An expired OAuth token gets one refresh and rerun, and when every
 * attempt fails the last recorded error is rethrown.
 */
using System;

namespace SqlFunctions {
internal class RetryingRequest : IEntry {
private int attempt;
private int waitTime;
private int maxRetries;
private int oauthRetries;
private string name;
private IValueNode input;
private System.Exception lastError;
protected internal DataConnection logger;
public RetryingRequest ( string name, IValueNode input ) {
this.input = input;
this.name = name;
attempt = 0;
oauthRetries = 0;
maxRetries = 1;
}
public void Execute ( IHolder holder ) {
bool succeeded = false;
attempt = 0;
ParallelPageProvider.PageRequest request = (ParallelPageProvider.PageRequest)holder.GetResult ();
// Only RegisterRetry advances attempt, so with maxRetries 3 the request runs at most three times
// here.
while ( attempt < maxRetries ) {
FilterCondition2 error = null;
try {
Run ( request );
attempt = 0;
this.waitTime = RetryingRequestHandler.ResolveRetryWaitTime ( logger );
succeeded = true;
break;
} catch ( FilterCondition2 ex ) {
error = ex;
} catch ( LogException ex ) {
// oauthRetries is never reset in Execute, so each instance refreshes only once. The rerun sits
// outside the try, so any error from it propagates without retry.
bool retryOAuth = StringUtil.OJ ( ex, typeof ( OAuthExpiredException ) ) && ( oauthRetries < 1 );
if ( retryOAuth ) {
OAuthRetryDataAccess access = new OAuthRetryDataAccess ( logger, null );
access.G ( AccessMode.Refresh );
Run ( request );
oauthRetries++;
succeeded = true;
break;
} else {
error = FindRetryableError ( ex );
bool notRetryable = error == null;
if ( notRetryable ) {
// An error with no FilterCondition2 in its chain is rethrown unchanged.
throw;
}
}
}
bool hasError = error != null;
if ( hasError ) {
// A positive value from the error replaces the current wait. Otherwise the previous waitTime is
// reused.
bool hasWait = error.GetFullMessage () > 0;
if ( hasWait ) {
this.waitTime = error.GetFullMessage ();
}
System.Threading.Thread.Sleep ( this.waitTime );
RegisterRetry ( error );
}
}
bool failed = succeeded == false;
// If the loop never ran (maxRetries 0), lastError is null and Execute returns without throwing.
if ( failed ) {
bool hasLastError = this.lastError != null;
if ( hasLastError ) {
throw this.lastError;
}
}
}
public string GetName () {
string c = this.name;
return c;
}
internal void SetLogger ( DataConnection c ) {
logger = c;
this.waitTime = RetryingRequestHandler.ResolveRetryWaitTime ( logger );
maxRetries = RetryingRequestHandler.ResolveMaxRetries ( logger );
}
private void Run ( ParallelPageProvider.PageRequest c ) {
bool f = ( c.host is ITextSource ) == true;
if ( f ) {
this.RunText ( (ITextSource)c.host, c );
} else {
f = ( c.host is string ) == true;
if ( f ) {
Run ( (string)c.host, c );
} else {
throw ErrorFactory.o ( "CoreException", "Unsupported operation.", new object[ 0 ] );
}
}
}
private void RunText ( ITextSource text, ParallelPageProvider.PageRequest request ) {
request.job.CallWithInput ( text, input );
}
private void Run ( string operation, ParallelPageProvider.PageRequest request ) {
ObjectLocation location = request.executor.F ( operation );
bool n = ( location == null ) == true;
if ( n ) {
throw ErrorFactory.o ( "CoreException", "Unsupported operation.", new object[ 0 ] );
}
IValueNode output = request.job.GetOutputItem ();
( (RssItem)output ).SetWritable ( true );
StringUtil.oQ ( input, output, false );
( (RssItem)output ).SetWritable ( false );
n = ( StringUtil.Xh ( location.Target ) == true );
if ( n ) {
request.job.CallOperation ( location.Sql );
} else {
ScriptRunner runner = new ScriptRunner ( null );
RequestContext context = ( (ItemCallHandler)request.job ).GetContext ();
runner.ParseScript ( location.Directory, location.FileName, location.Target, null, null );
runner.Run ( context );
}
}
private void RegisterRetry ( FilterCondition2 c ) {
attempt++;
// A negative value doubles the wait for the next sleep, for example 500 to 1000.
bool f = c.GetFullMessage () >= 0;
if ( f == false ) {
this.waitTime *= 2;
}
this.lastError = c;
bool t = logger != null;
if ( t ) {
logger.WriteLog (
LogMessages.Format (
"Retrying the request attempt number [{0}] after finding error: {1}",
new object[] {
attempt,
StringUtil.qD ( c )
}
),
2,
"INFO",
"Connec"
);}
}
private FilterCondition2 FindRetryableError ( LogException c ) {
// The search starts below c itself and returns the first FilterCondition2 found, or null.
System.Exception f = c.InnerException;
while ( f != null ) {
FilterCondition2 match = (  ( f ) is FilterCondition2 ) ? (FilterCondition2)( f) : null;
if ( match != null ) {
return match;
}
f = f.InnerException;
}
return null;
}
}
}
