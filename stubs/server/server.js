// Stand-in for the servers the program calls, written from the client's calls: the API server,
// the user server (a plain sign-in stand-in), the real-time server (socket.io namespaces /running
// and /traffic), the CDN (under /cdn, HTTP ranges, signed URLs only) and the cloud storage the
// COSXML stand-in uploads into (under /cos). State lives in memory, seeded from data.json.
// Usage: node server.js <port>
const http = require('http');
const crypto = require('crypto');
const fs = require('fs');
const path = require('path');
const { Server } = require('socket.io');

const port = Number(process.argv[2] || 3000);
const data = JSON.parse(fs.readFileSync(path.join(__dirname, 'data.json'), 'utf8'));
const { apps, videos, users } = data;
const tokens = new Map(); // sign-in token -> user id
const stsSecrets = new Map(); // storage session token -> { secretId, secretKey }
const files = new Map(); // CDN path -> contents
for (const [file, seed] of Object.entries(data.files)) {
  files.set(file, seed.base64 ? Buffer.from(seed.base64, 'base64') : Buffer.from(Array.from({ length: seed.size }, (_, i) => (i * 7 + 3) % 251)));
}

const now = () => new Date().toISOString();
const newId = () => crypto.randomBytes(12).toString('hex');
const md5 = (text) => crypto.createHash('md5').update(text).digest('hex');
const ok = { result: { ok: 1 } };
const publicUser = ({ password, ...user }) => user;
const userOf = (req) => users.find((user) => user.id === tokens.get(req.headers['x-auth-token']));
const findApp = (id) => apps.find((app) => app._id === id);
const findVersion = (id, versionCode) => (findApp(id) || { versions: [] }).versions.find((version) => version.versionCode === versionCode);
const appFields = (f) => ({
  packageId: f.packageId, name: f.name, chineseName: f.chineseName, type: f.type, source: f.source,
  logoUri: f.logoUri, iconUri: f.iconUri, downloads: Number(f.downloads) || 0, status: f.status, uploader: f.uploader,
});
const videoFields = (f) => ({
  name: f.name, resolution: f.resolution, codec: f.codec, frameRate: f.frameRate, type: f.type, format: f.format, size: f.size,
  logoUri: f.logoUri, fileUri: f.fileUri, downloads: Number(f.downloads) || 0, status: f.status, uploader: f.uploader,
});
const stamped = (version) => ({ expansions: [], ...version, updateDate: now() });
const touch = (id) => { findApp(id).updateDate = now(); };
function countDownload(items, f) {
  const item = items.find((candidate) => candidate._id === f.id);
  if (!item) return { status: 'error' };
  item.downloads += 1;
  return { status: 'success' };
}
function updated(target, change) {
  if (!target) return null;
  change(target);
  return ok;
}

// [method, path pattern, handler(match, form, req)] -> body (object as JSON, string as text), or null for 404.
const routes = [
  ['GET', /^\/apps\/status\/approved$/, () => apps.filter((app) => app.status === 'approved')],
  ['GET', /^\/apps\/id\/([^/]+)$/, ([, id]) => findApp(id)],
  ['PUT', /^\/apps\/id\/([^/]+)$/, ([, id], f) => updated(findApp(id), (app) => Object.assign(app, appFields(f), { updateDate: now() }))],
  ['GET', /^\/apps\/latest\/([^/]+)\/(.+)$/, ([, id, date]) => {
    const app = findApp(id);
    return app && app.updateDate > date ? app : app && 'no update';
  }],
  ['POST', /^\/apps$/, (m, f) => {
    if (!f.packageId || apps.some((app) => app.packageId === f.packageId)) return 'error';
    const app = { _id: newId(), ...appFields(f), versions: JSON.parse(f.versions).map(stamped), updateDate: now(), creationDate: now() };
    apps.push(app);
    return JSON.stringify(app._id);
  }],
  ['PUT', /^\/apps\/version\/([^/]+)$/, ([, id], f) => updated(findApp(id), (app) => { app.versions.push(stamped(JSON.parse(f.version))); app.updateDate = now(); })],
  ['PUT', /^\/apps\/version\/([^/]+)\/([^/]+)$/, ([, id, code], f) => updated(findVersion(id, code), (version) => {
    const isActive = f.isActive.toLowerCase() === 'true';
    if (isActive) findApp(id).versions.forEach((other) => { other.isActive = false; });
    Object.assign(version, { compatibility: f.compatibility || null, apkSize: f.apkSize, apkUri: f.apkUri, isActive, updateDate: now() });
    touch(id);
  })],
  ['PUT', /^\/apps\/expansion\/([^/]+)\/([^/]+)$/, ([, id, code], f) => updated(findVersion(id, code), (version) => { version.expansions.push(JSON.parse(f.expansion)); touch(id); })],
  ['PUT', /^\/apps\/batchexpansions\/([^/]+)\/([^/]+)$/, ([, id, code], f) => updated(findVersion(id, code), (version) => { version.expansions.push(...JSON.parse(f.expansions)); touch(id); })],
  ['DELETE', /^\/apps\/expansion\/([^/]+)\/([^/]+)\/(.+)$/, ([, id, code, name]) => updated(findVersion(id, code), (version) => {
    version.expansions = version.expansions.filter((expansion) => expansion.name !== name);
    touch(id);
  })],
  ['PUT', /^\/apps\/full\/([^/]+)$/, ([, id], f) => updated(findApp(id), (app) => Object.assign(app, appFields(f), { versions: JSON.parse(f.versions).map(stamped), updateDate: now() }))],
  ['PUT', /^\/apps\/download$/, (m, f) => countDownload(apps, f)],
  ['GET', /^\/videos\/status\/approved$/, () => videos.filter((video) => video.status === 'approved')],
  ['GET', /^\/videos\/id\/([^/]+)$/, ([, id]) => videos.find((video) => video._id === id)],
  ['PUT', /^\/videos\/id\/([^/]+)$/, ([, id], f) => updated(videos.find((video) => video._id === id), (video) => Object.assign(video, videoFields(f), { updateDate: now() }))],
  ['POST', /^\/videos$/, (m, f) => {
    if (!f.name || !f.fileUri) return 'error';
    const video = { _id: newId(), ...videoFields(f), updateDate: now(), creationDate: now() };
    videos.push(video);
    return JSON.stringify(video._id);
  }],
  ['PUT', /^\/videos\/download$/, (m, f) => countDownload(videos, f)],
  ['GET', /^\/getlatestupdate$/, () => data.update],
  ['GET', /^\/appiconuri\/(.+)$/, ([, packageId]) => (apps.find((app) => app.packageId === packageId) || {}).iconUri],
  ['GET', /^\/getauthkey$/, () => data.authKey],
  ['GET', /^\/sts$/, (m, f, req) => {
    const secret = { secretId: newId(), secretKey: newId() };
    const sessionToken = newId();
    stsSecrets.set(sessionToken, secret);
    return { endpoint: `http://${req.headers.host}/cos`, tmpSecretId: secret.secretId, tmpSecretKey: secret.secretKey, sessionToken };
  }],
  ['POST', /^\/api\/auth\/email$/, (m, f) => {
    const user = users.find((candidate) => candidate.email === f.email);
    if (!user) return { status: 'error', message: '该邮箱没有注册！' };
    if (user.password !== f.password) return { status: 'error', message: '密码错误！' };
    const token = newId();
    tokens.set(token, user.id);
    return { status: 'success', message: '登录成功！', token, user: publicUser(user) };
  }],
  ['GET', /^\/api\/users$/, (m, f, req) => userOf(req) && users.map(publicUser)],
  ['PUT', /^\/api\/users\/email\/(login|logout)$/, ([, action], f, req) => {
    const user = userOf(req);
    if (!user || user.email !== f.email) return { status: 'error', message: '未登录！' };
    Object.assign(user, { running: f.running === 'true', device: f.device || user.device });
    if (action === 'logout') tokens.delete(req.headers['x-auth-token']);
    return { status: 'success' };
  }],
  ['GET', /^\/api\/users\/traffic\/([^/]+)$/, ([, id], f, req) => {
    const user = userOf(req);
    return user && user.id === id ? String(user.traffic) : null;
  }],
  ['PUT', /^\/api\/users\/traffic\/([^/]+)$/, ([, id], f, req) => {
    const user = userOf(req);
    if (!user || user.id !== id || Number.isNaN(Number(f.traffic))) return null;
    user.traffic = Number(f.traffic);
    return { status: 'success' };
  }],
];

// The CDN: a file under /cdn needs sign = md5(key + path + t), as UrlHelper makes it.
function serveCdn(req, res, url, filePath) {
  const t = url.searchParams.get('t') || '';
  if (url.searchParams.get('sign') !== md5(data.authKey + filePath + t)) return send(res, 403, 'forbidden');
  const file = files.get(filePath);
  if (!file) return send(res, 404, 'not found');
  const range = /^bytes=(\d*)-(\d*)$/.exec(req.headers.range || '');
  let start = 0;
  let end = file.length - 1;
  if (range) {
    start = range[1] === '' ? Math.max(0, file.length - Number(range[2])) : Number(range[1]);
    end = range[1] !== '' && range[2] !== '' ? Math.min(Number(range[2]), file.length - 1) : end;
    if (start > end) return send(res, 416, 'range not satisfiable', { 'Content-Range': `bytes */${file.length}` });
  }
  res.writeHead(range ? 206 : 200, {
    'Accept-Ranges': 'bytes',
    'Content-Type': 'application/octet-stream',
    'Content-Length': end - start + 1,
    ...(range ? { 'Content-Range': `bytes ${start}-${end}/${file.length}` } : {}),
  });
  res.end(req.method === 'HEAD' ? undefined : file.subarray(start, end + 1));
}

// The storage: chunks of /cos/<bucket>/<key>, appended at their offset, signed with a live STS secret.
function storeChunk(req, res, url, body) {
  const objectPath = decodeURIComponent(url.pathname.slice('/cos'.length));
  const offset = Number(url.searchParams.get('offset'));
  const secret = stsSecrets.get(req.headers['x-cos-security-token']);
  const signature = secret && crypto.createHmac('sha256', secret.secretKey).update(`PUT\n${objectPath}\n${offset}`).digest('hex');
  if (!secret || req.headers.authorization !== `${secret.secretId}:${signature}`) return send(res, 403, 'forbidden');
  const key = objectPath.slice(objectPath.indexOf('/', 1));
  const stored = offset === 0 ? Buffer.alloc(0) : files.get(key) || Buffer.alloc(0);
  if (stored.length !== offset) return send(res, 409, 'offset does not match');
  files.set(key, Buffer.concat([stored, body]));
  return send(res, 200, '');
}

function send(res, status, body, headers = {}) {
  const text = typeof body === 'string' ? body : JSON.stringify(body);
  res.writeHead(status, { 'Content-Type': typeof body === 'string' ? 'text/plain; charset=utf-8' : 'application/json; charset=utf-8', ...headers });
  res.end(text);
}

const server = http.createServer((req, res) => {
  const chunks = [];
  req.on('data', (chunk) => chunks.push(chunk));
  req.on('end', () => {
    const url = new URL(req.url, 'http://localhost');
    const body = Buffer.concat(chunks);
    try {
      if (url.pathname.startsWith('/cdn/') && (req.method === 'GET' || req.method === 'HEAD')) return serveCdn(req, res, url, decodeURIComponent(url.pathname.slice('/cdn'.length)));
      if (url.pathname.startsWith('/cos/') && req.method === 'PUT') return storeChunk(req, res, url, body);
      const form = Object.fromEntries(new URLSearchParams(body.toString('utf8')));
      for (const [method, pattern, handle] of routes) {
        const match = method === req.method && pattern.exec(decodeURI(url.pathname));
        if (!match) continue;
        const result = handle(match.map((part) => part && decodeURIComponent(part)), form, req);
        return result == null ? send(res, 404, 'not found') : send(res, 200, result);
      }
      return send(res, 404, 'not found');
    } catch (error) {
      return send(res, 400, 'error');
    }
  });
});

// Real time: both namespaces take only a signed-in user's token and id.
const io = new Server(server);
for (const name of ['/running', '/traffic']) {
  io.of(name).use((socket, next) => {
    const { token, userId } = socket.handshake.query;
    return tokens.get(token) === userId ? next() : next(new Error('unauthorized'));
  });
}
const userOfSocket = (socket) => users.find((user) => user.id === socket.handshake.query.userId);
io.of('/running').on('connection', (socket) => {
  const user = userOfSocket(socket);
  socket.emit('join', { userId: user.id });
  socket.on('keep running', () => { user.lastKeepRunning = now(); });
});
io.of('/traffic').on('connection', (socket) => {
  const user = userOfSocket(socket);
  socket.on('sync', ({ traffic }) => { if (Number.isFinite(Number(traffic))) user.traffic = Number(traffic); });
});

server.listen(port, '127.0.0.1', () => console.log(`stub server listening on http://127.0.0.1:${port}`));
