<h1>{{ model.title }}</h1>
<p>{{ model.header }}</p>
<p>{{ model.webhookName }} {{ model.webhookUri }}, event {{ model.webhookEventId }}, send attempt {{ model.webhookSendAttemptId }}</p>
<p>Attempt {{ model.attemptNumber }}, last: {{ model.lastAttempt }}, {{ model.lastExecutionTime }}; {{ model.triggertime }} {{ model.loglevel }}</p>
<p>{{ model.type }}: {{ model.message }}</p>
{{~ if model.includeErrorDetails ~}}
<pre>{{ model.requestHeadersText }}</pre><pre>{{ model.data }}</pre>
{{~ end ~}}
{{~ if model.includeErrorDetails || model.sendstacktrace ~}}
<pre>Stack trace: {{ model.stacktrace }}</pre>
{{~ end ~}}
<p>{{ model.footer }}</p>
