// S3 stand-in for runs and tests: s3rver 3.7.1 on 127.0.0.1 with a data folder, plus what the
// client calls and s3rver lacks: bucket and object ACLs (GET/PUT ?acl, and the canned ACL an
// x-amz-acl header writes on a bucket or key). The ACL a request writes is kept per bucket and key
// and answered back. Where s3rver answers otherwise than S3, it is put right: common prefixes end
// with the whole delimiter and include folders holding only folders, a PUT whose body is shorter
// than its Content-Length keeps nothing, and a key is read only with the whole metadata its PUT or
// copy wrote.
// Usage: node server.js PORT DATADIR        Key pair: S3RVER / S3RVER (s3rver's default).
'use strict';

const S3rver = require('s3rver');
const Router = require('@koa/router');
const crypto = require('crypto');
const S3Error = require('s3rver/lib/models/error');
const { DUMMY_ACCOUNT } = require('s3rver/lib/models/account');

const [port, directory] = process.argv.slice(2);
const acls = new Map(); // "bucket/key" (key "" for the bucket) -> AccessControlPolicy XML

const owner = `<ID>${DUMMY_ACCOUNT.id}</ID><DisplayName>${DUMMY_ACCOUNT.displayName}</DisplayName>`;
const xsi = 'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"';
const grant = (grantee, permission) => `<Grant>${grantee}<Permission>${permission}</Permission></Grant>`;
const user = `<Grantee ${xsi} xsi:type="CanonicalUser">${owner}</Grantee>`;
const group = uri => `<Grantee ${xsi} xsi:type="Group"><URI>http://acs.amazonaws.com/groups/global/${uri}</URI></Grantee>`;
const CANNED = {
  private: [],
  'public-read': [grant(group('AllUsers'), 'READ')],
  'public-read-write': [grant(group('AllUsers'), 'READ'), grant(group('AllUsers'), 'WRITE')],
  'authenticated-read': [grant(group('AuthenticatedUsers'), 'READ')],
};

function policy(canned) {
  const grants = [grant(user, 'FULL_CONTROL')].concat(CANNED[canned] || []);
  return '<?xml version="1.0" encoding="UTF-8"?>\n<AccessControlPolicy xmlns="http://s3.amazonaws.com/doc/2006-03-01/">' +
    `<Owner>${owner}</Owner><AccessControlList>${grants.join('')}</AccessControlList></AccessControlPolicy>`;
}

async function target(ctx) {
  const { bucket, key = '' } = ctx.params;
  if (!(await ctx.store.getBucket(bucket))) throw new S3Error('NoSuchBucket', 'The specified bucket does not exist', { BucketName: bucket });
  if (key && !(await ctx.store.existsObject(bucket, key))) throw new S3Error('NoSuchKey', 'The specified key does not exist.', { Key: key });
  return `${bucket}/${key}`;
}

// The body of a request as far as it came (a cut connection ends it short).
function readBody(req) {
  return new Promise(resolve => {
    const chunks = [];
    const done = () => resolve(Buffer.concat(chunks));
    req.on('data', chunk => chunks.push(chunk)).on('end', done).on('close', done).on('error', done);
  });
}

// s3rver signs the decoded key; S3 signs the path as it was sent. So the signature (header or
// query string, V2) is checked here on the raw path, and s3rver's own check is told to let it by.
const SUBRESOURCES = ['acl', 'location', 'logging', 'torrent', 'uploadId', 'uploads', 'partNumber', 'versionId', 'versioning', 'website', 'cors', 'tagging', 'delete'];
function verify(ctx, next) {
  const q = ctx.query;
  let id, sig, date;
  const auth = /^AWS ([^:]+):(.+)$/.exec(ctx.get('Authorization'));
  if (auth) [, id, sig] = auth;
  else if (q.Signature) {
    [id, sig, date] = [q.AWSAccessKeyId, q.Signature, q.Expires];
    if (Number(date) * 1000 < Date.now()) throw new S3Error('AccessDenied', 'Request has expired');
  } else return next();
  const secret = DUMMY_ACCOUNT.accessKeys.get(id);
  if (!secret) throw new S3Error('InvalidAccessKeyId', 'The AWS Access Key Id you provided does not exist in our records.', { AWSAccessKeyId: id });
  const amz = Object.keys(ctx.headers).filter(h => h.startsWith('x-amz-')).sort();
  if (date === undefined) date = amz.includes('x-amz-date') ? '' : ctx.get('Date');
  const sub = SUBRESOURCES.filter(n => n in q).sort().map(n => (q[n] ? `${n}=${q[n]}` : n));
  const resource = ctx.originalUrl.split('?')[0] + (sub.length ? '?' + sub.join('&') : '');
  const toSign = [ctx.method, ctx.get('Content-MD5'), ctx.get('Content-Type'), date]
    .concat(amz.map(h => `${h}:${ctx.get(h).trim()}`), resource).join('\n');
  if (crypto.createHmac('sha1', secret).update(toSign).digest('base64') !== sig)
    throw new S3Error('SignatureDoesNotMatch', 'The request signature we calculated does not match the signature you provided. Check your key and signing method.', { StringToSign: toSign });
  return next();
}

const aclRouter = new Router();
aclRouter.get('/:bucket/:key*', async ctx => {
  const id = await target(ctx);
  ctx.type = 'application/xml';
  ctx.body = acls.get(id) || policy('private');
});
aclRouter.put('/:bucket/:key*', async ctx => {
  const id = await target(ctx);
  const body = (await readBody(ctx.req)).toString();
  if (body.trim()) {
    if (!/<AccessControlPolicy[\s>]/.test(body)) throw new S3Error('MalformedACLError', 'The XML you provided was not well-formed or did not validate against our published schema');
    acls.set(id, body);
  } else {
    acls.set(id, policy(ctx.get('x-amz-acl') || 'private'));
  }
  ctx.status = 200;
  ctx.body = '';
});
const aclRoutes = aclRouter.routes();

// A PUT or copy of an object, or a PUT of a bucket, writes its ACL as S3 does (x-amz-acl, else
// private); a delete drops it.
async function acl(ctx, next) {
  if ('acl' in ctx.query) return aclRoutes(ctx, next);
  await next();
  const m = /^\/([^/]+)\/?(.*)$/.exec(ctx.path);
  if (!m || ctx.status >= 300) return;
  const id = `${decodeURIComponent(m[1])}/${decodeURIComponent(m[2])}`;
  if (ctx.method === 'DELETE') acls.delete(id);
  else if (ctx.method === 'PUT') {
    if (ctx.get('x-amz-acl')) acls.set(id, policy(ctx.get('x-amz-acl')));
    else acls.delete(id);
  }
}

const server = new S3rver({ address: '127.0.0.1', port: Number(port), directory, silent: true, allowMismatchedSignatures: true });
// Before s3rver's router (the last middleware), so ?acl never reaches its 501 answers.
server.middleware.splice(server.middleware.length - 1, 0, verify, acl);

// s3rver cuts a common prefix one character after the delimiter starts, and its walk never enters a
// folder below the first delimiter, so a folder holding only folders gives none. S3 rolls every key
// up to the whole delimiter: the page is made here from all the keys under the prefix, in s3rver's
// own order and with its count of maxKeys.
const { store } = server;
const listObjects = store.listObjects.bind(store);
store.listObjects = async (bucket, options) => {
  const { delimiter, prefix = '', maxKeys = Infinity } = options;
  if (!delimiter) return listObjects(bucket, options);
  const objects = [];
  const prefixes = new Set();
  let isTruncated = false;
  for (const object of (await listObjects(bucket, { prefix, startAfter: options.startAfter })).objects) {
    const idx = object.key.indexOf(delimiter, prefix.length);
    if (idx !== -1) prefixes.add(object.key.slice(0, idx + delimiter.length));
    else if (objects.length < maxKeys) objects.push(object);
    else {
      isTruncated = true;
      break;
    }
  }
  return { objects, commonPrefixes: [...prefixes].sort(), isTruncated };
};
// s3rver's delete removes the folders it empties, and fails when deletes in one folder overlap; S3
// does not: they run one at a time.
const deleteObject = store.deleteObject.bind(store);
let deleting = Promise.resolve();
store.deleteObject = (bucket, key) => (deleting = deleting.catch(() => {}).then(() => deleteObject(bucket, key)));
// s3rver stores whatever part of a body came; S3 refuses one shorter than its Content-Length. And
// s3rver writes an object's body before its metadata, and a metadata file in place (as a copy that
// replaces the metadata does), where S3 shows a write whole: a read of the key meanwhile waits.
const writing = new Map(); // "bucket/key" -> the write of its body and metadata
async function whole(id, write) {
  writing.set(id, write);
  try {
    return await write;
  } finally {
    if (writing.get(id) === write) writing.delete(id);
  }
}
const putObject = store.putObject.bind(store);
store.putObject = async object => {
  const length = object.content.headers && object.content.headers['content-length'];
  if (length !== undefined) {
    object.content = await readBody(object.content);
    if (object.content.length < Number(length))
      throw new S3Error('IncompleteBody', 'You did not provide the number of bytes specified by the Content-Length HTTP header.');
  }
  return whole(`${object.bucket}/${object.key}`, putObject(object));
};
const putMetadata = store.putMetadata.bind(store);
store.putMetadata = (bucket, key, ...rest) => whole(`${bucket}/${key}`, putMetadata(bucket, key, ...rest));
const getMetadata = store.getMetadata.bind(store);
store.getMetadata = async (bucket, key) => {
  const written = () => Promise.resolve(writing.get(`${bucket}/${key}`)).catch(() => {});
  await written();
  // A read begun before the write can find the metadata file half written: it is read again after.
  return getMetadata(bucket, key).catch(async err => {
    if (!(err instanceof SyntaxError)) throw err;
    await written();
    return getMetadata(bucket, key);
  });
};
server.run().then(({ port: p }) => console.log(`S3 stand-in on 127.0.0.1:${p}, data in ${directory}`));
